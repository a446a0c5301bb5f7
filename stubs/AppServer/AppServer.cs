// Stand-in for the remote application server, which can't be had here: it answers the
// IKFdHtaraWCF contract on net.tcp, computing each answer from the request and the session's
// state, and runs no database. Each call it answers is written as one line to its console.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KFdHtaraBD.ServiceReference;

namespace AppServer
{
    /// <summary>
    /// One instance per session. Provider records are held in memory by provider name for all
    /// sessions.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
    public class AppServerStandIn : IKFdHtaraWCF
    {
        private static readonly Dictionary<string, List<object>> records = new Dictionary<string, List<object>>();
        private string user;
        private string company;

        /// <summary>
        /// Opens the stand-in at net.tcp://127.0.0.1:{port}/KFdHtaraWCF.
        /// </summary>
        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerStandIn));
            host.AddServiceEndpoint(typeof(IKFdHtaraWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + port + "/KFdHtaraWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Open(int.Parse(args[0]));
            Console.WriteLine("Application server stand-in listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        private static void Log(string operation, params object[] given)
        {
            Console.WriteLine(operation + " " + string.Join(" ", given.Select(Show)));
        }

        private static string Show(object value)
        {
            object[] items = value as object[];
            return items == null ? "[" + value + "]" : "{" + string.Join(", ", items) + "}";
        }

        /// <summary>
        /// A copy of the records of a provider, taken under the lock; an unknown provider is a fault.
        /// </summary>
        private static object[] Provider(string ProviderName)
        {
            lock (records)
            {
                List<object> held;
                if (!records.TryGetValue(ProviderName, out held))
                {
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
                }
                return held.ToArray();
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (records)
            {
                if (!records.ContainsKey(ProviderName))
                {
                    records[ProviderName] = new List<object>();
                }
                records[ProviderName].Add(Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Log("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object[] taken = Provider(ProviderName).Take(Count).ToArray();
            RecsOut = taken.Length;
            return string.Join(";", taken);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log("AS_DataRequest", ProviderName, Data);
            Provider(ProviderName);
            return ProviderName + ": " + string.Join(", ", Data);
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            lock (records)
            {
                return string.Join(",", records.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log("AS_GetParams", ProviderName, OwnerData);
            return ProviderName + ": " + Provider(ProviderName).Length + " records";
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            Provider(ProviderName);
            return ProviderName + ": row " + Row + " request " + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Provider(ProviderName);
            OwnerData = ProviderName + " executed " + CommandText + " with " + Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", pDataIN);
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Usuario no valido";
                return 1;
            }
            this.user = (string)pDataIN[0];
            pDataOUT = new object[] { this.user, OperationContext.Current.SessionId };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)("programas/" + programa + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log("AsignaEmpresa", pDataIN);
            this.company = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", pDataIN);
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Sentencia vacia";
                return 1;
            }
            pDataOUT = new object[] { this.user, this.company, pDataIN[0] };
            return 0;
        }
    }
}
