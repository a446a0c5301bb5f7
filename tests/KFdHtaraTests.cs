using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KFdHtaraBD;
using Midas;
using Xunit;

namespace KFdHtaraBD.Tests
{
    /// <summary>
    /// Drives KFdHtara through Set_Appserver against the application server stand-in, started
    /// in-process on a free 127.0.0.1 port for each test.
    /// </summary>
    public class KFdHtaraTests : IDisposable
    {
        private readonly int port;
        private ServiceHost host;
        private readonly KFdHtara server = new KFdHtara();
        private object ownerData = "owner";

        public KFdHtaraTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            this.port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            this.host = AppServerStandIn.Open(this.port);
            this.server.Set_Appserver("127.0.0.1", this.port.ToString());
        }

        public void Dispose()
        {
            // Abort ends the host at once without waiting for sessions, and does nothing when a
            // test has already closed it.
            this.host.Abort();
        }

        private object[] Login(string user)
        {
            object dataOut;
            string error;
            Assert.Equal(0, this.server.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error));
            return (object[])dataOut;
        }

        private void Restart()
        {
            // Closing the host drops every session, so KFdHtara's current channel stops working
            // and the per-session user and company are lost; the static records survive in the
            // process.
            this.host.Close();
            this.host = AppServerStandIn.Open(this.port);
        }

        private IAppServer Provider(string name)
        {
            IAppServer provider = this.server;
            int errors;
            Assert.Equal(DBNull.Value, provider.AS_ApplyUpdates(name, "fila1", 0, out errors, ref this.ownerData));
            Assert.Equal(0, errors);
            return provider;
        }

        [Fact]
        public void ProgramLoginAnswersDataOutAndRefusesAnEmptyUser()
        {
            object[] dataOut = this.Login("ana");
            Assert.Equal("ana", dataOut[0]);
            Assert.False(string.IsNullOrEmpty((string)dataOut[1]));

            object refused;
            string error;
            Assert.Equal(1, this.server.ProgramLogin(new object[] { "", "" }, out refused, out error));
            Assert.Equal("Usuario no valido", error);

            this.host.Close();
            // With no host listening, the test expects 1 and some error text rather than an
            // exception.
            Assert.Equal(1, this.server.ProgramLogin(new object[] { "ana", "clave" }, out refused, out error));
            Assert.False(string.IsNullOrEmpty(error));
        }

        [Fact]
        public void ProgramLoginThrowsOnAPayloadThatIsNotAnArray()
        {
            object dataOut;
            string error;
            Assert.Throws<COMException>(() => this.server.ProgramLogin("ana", out dataOut, out error));
        }

        [Fact]
        public void BuscarFechaServidorAnswersTheServerDate()
        {
            Assert.Equal(DateTime.Now.Date, this.server.BuscarFechaServidor().Date);
        }

        [Fact]
        public void GenericSendsDBNullAsOneEmptyItem()
        {
            object dataOut;
            Assert.Equal(1, this.server.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        [Fact]
        public void ActualizarSalidasSendsTheProgramCode()
        {
            TextWriter console = Console.Out;
            StringWriter seen = new StringWriter();
            Console.SetOut(seen);
            try
            {
                this.server.ActualizarSalidas("NM001");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("ActualizarSalidas [NM001]", seen.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArregloAnswersAPathPerProgram()
        {
            object dataOut;
            this.server.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "programas/NM001.exe", "programas/NM002.exe" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMTAnswersTheCount()
        {
            Assert.Equal(3, this.server.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQLRunsForTheAssignedCompanyAndTheLoggedUser()
        {
            this.Login("ana");
            this.server.AsignaEmpresa(new object[] { "EMP01" });
            object dataOut;
            string error;
            Assert.Equal(0, this.server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", "EMP01", "SELECT 1" }, (object[])dataOut);
        }

        [Fact]
        public void AS_GetRecordsAnswersTheAppliedRecords()
        {
            IAppServer provider = this.Provider("empleados");
            int recsOut;
            object parameters = new object[] { "p1" };
            Assert.Equal("fila1", provider.AS_GetRecords("empleados", 5, out recsOut, 0, null, ref parameters, ref this.ownerData));
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);
        }

        [Fact]
        public void AS_GetProviderNamesAnswersTheAppliedProvider()
        {
            // Contains, because the static record store may hold providers applied by other tests.
            Assert.Contains("nomina", (string)this.Provider("nomina").AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetParamsAnswersForTheProvider()
        {
            Assert.Equal("cargos: 1 records", this.Provider("cargos").AS_GetParams("cargos", ref this.ownerData));
        }

        [Fact]
        public void AS_DataRequestSendsDBNullAsOneEmptyItem()
        {
            // DBNull.Value goes out as one empty item, which joins into nothing after the provider
            // name.
            Assert.Equal("areas: ", this.Provider("areas").AS_DataRequest("areas", DBNull.Value));
        }

        [Fact]
        public void AS_RowRequestAnswersForTheRow()
        {
            Assert.Equal("sedes: row fila2 request 4", this.Provider("sedes").AS_RowRequest("sedes", "fila2", 4, ref this.ownerData));
        }

        [Fact]
        public void AS_ExecuteHandsBackTheOwnerData()
        {
            object parameters = "p1";
            this.Provider("turnos").AS_Execute("turnos", "UPDATE turnos", ref parameters, ref this.ownerData);
            Assert.Equal("turnos executed UPDATE turnos with p1", this.ownerData);
        }

        [Fact]
        public void AFaultReachesTheCallerWithItsMessage()
        {
            IAppServer provider = this.server;
            COMException fault = Assert.Throws<COMException>(() => provider.AS_GetParams("ninguno", ref this.ownerData));
            Assert.Equal("Proveedor desconocido: ninguno", fault.Message);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            this.server.BuscarFechaServidor();
            this.server.Dispose();
            Assert.Throws<COMException>(() => this.server.BuscarFechaServidor());
        }

        [Fact]
        public void ADroppedChannelIsRebuiltWithTheLoginReplayed()
        {
            this.Login("ana");
            IAppServer provider = this.Provider("bancos");
            // Reads the private field com by reflection to keep the channel in use before the
            // restart, so its state can be checked afterwards.
            ICommunicationObject dropped = (ICommunicationObject)typeof(KFdHtara).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this.server);
            this.Restart();
            int recsOut;
            object parameters = DBNull.Value;
            // The record applied before the restart is still found because the store is static, so
            // this call is expected to succeed on a rebuilt channel.
            Assert.Equal("fila1", provider.AS_GetRecords("bancos", 5, out recsOut, 0, null, ref parameters, ref this.ownerData));
            Assert.Equal(1, recsOut);
            object dataOut;
            string error;
            Assert.Equal(0, this.server.EjecutarSQL(new object[] { "SELECT 2" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", null, "SELECT 2" }, (object[])dataOut);
            Assert.Equal(CommunicationState.Closed, dropped.State);

            // A second restart checks that a rebuilt channel can itself be rebuilt.
            this.Restart();
            Assert.Equal(0, this.server.EjecutarSQL(new object[] { "SELECT 3" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", null, "SELECT 3" }, (object[])dataOut);
        }

        [Fact]
        public void AFailedReplayedLoginGivesItsErrorText()
        {
            object dataOut;
            string error;
            // This login fails with 1, yet the test expects it to be replayed after the restart
            // and its error text to become the next call's COMException message.
            this.server.ProgramLogin(new object[] { "", "" }, out dataOut, out error);
            this.Restart();
            COMException failed = Assert.Throws<COMException>(() => this.server.EjecutarSQL(new object[] { "SELECT 3" }, out dataOut, out error));
            Assert.Equal("Usuario no valido", failed.Message);
        }

        [Fact]
        public void ACallThatIsNotRetriedGivesTheInactivityMessage()
        {
            this.Login("ana");
            this.Restart();
            object dataOut;
            // After a restart, Generic is expected to fail instead of being retried, with a
            // message ending in the inactivity text.
            COMException failed = Assert.Throws<COMException>(() => this.server.Generic(new object[] { "x" }, out dataOut));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", failed.Message);
        }
    }
}
