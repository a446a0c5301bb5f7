/*
 * Points one KFdHtara at the application server given on the command line as host and port. It
 * then makes each facade call and each provider call once and prints the answers. The facade and
 * provider references are two views of the same object, so one server setting serves both sets of
 * calls. The order is fixed: the login and the company come before the SQL, a provider update
 * comes before the other provider calls, and Dispose comes last.
 */
using System;
using KFdHtaraBD;
using Midas;

namespace Example
{
    /// <summary>
    /// Calls each job of KFdHtara once, as a desktop caller does: Example.exe host port
    /// </summary>
    public static class Program
    {
        private static string Show(object value)
        {
            object[] items = value as object[];
            // Arrays print as their items in braces and anything else by string concatenation, so
            // null prints as nothing; for example {"ana", "s1"} prints as {ana, s1}.
            return items == null ? "" + value : "{" + string.Join(", ", items) + "}";
        }

        public static void Main(string[] args)
        {
            KFdHtara server = new KFdHtara();
            IKFdHtara facade = server;
            IAppServer provider = server;
            object dataOut;
            string error;
            object ownerData = "example";

            // args[0] is the host and args[1] the port, passed as text; with fewer than two
            // arguments this line throws.
            facade.Set_Appserver(args[0], args[1]);
            Console.WriteLine("ProgramLogin: " + facade.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error) + " " + Show(dataOut));
            Console.WriteLine("BuscarFechaServidor: " + facade.BuscarFechaServidor());
            Console.WriteLine("Generic: " + facade.Generic(new object[] { "uno", "dos" }, out dataOut) + " " + Show(dataOut));
            facade.ActualizarSalidas("NM001");
            Console.WriteLine("ActualizarSalidas: sent NM001");
            facade.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "", "A", "ana", out dataOut);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Show(dataOut));
            Console.WriteLine("GenerarRMT: " + facade.GenerarRMT(new object[] { "r1", "r2", "r3" }));
            facade.AsignaEmpresa(new object[] { "EMP01" });
            Console.WriteLine("AsignaEmpresa: sent EMP01");
            Console.WriteLine("EjecutarSQL: " + facade.EjecutarSQL(new object[] { "SELECT * FROM empleados" }, out dataOut, out error) + " " + Show(dataOut));

            int count;
            Console.WriteLine("AS_ApplyUpdates: " + provider.AS_ApplyUpdates("empleados", "ana", 0, out count, ref ownerData) + " errors " + count);
            object parameters = DBNull.Value;
            Console.WriteLine("AS_GetRecords: " + provider.AS_GetRecords("empleados", 10, out count, 0, null, ref parameters, ref ownerData) + " records " + count);
            Console.WriteLine("AS_GetProviderNames: " + provider.AS_GetProviderNames());
            Console.WriteLine("AS_GetParams: " + provider.AS_GetParams("empleados", ref ownerData));
            Console.WriteLine("AS_DataRequest: " + provider.AS_DataRequest("empleados", new object[] { "pedido" }));
            Console.WriteLine("AS_RowRequest: " + provider.AS_RowRequest("empleados", "fila1", 1, ref ownerData));
            provider.AS_Execute("empleados", "UPDATE empleados", ref parameters, ref ownerData);
            // AS_Execute answers nothing directly; its result comes back through the ref ownerData
            // printed here.
            Console.WriteLine("AS_Execute: " + ownerData);
            server.Dispose();
            Console.WriteLine("Dispose: done");
        }
    }
}
