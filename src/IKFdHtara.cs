/*
 * Declares the COM-visible contract, under a fixed GUID, through which COM clients call this
 * component: setting the server endpoint, logging in, and forwarding generic, server-date,
 * program-path, company and SQL requests to the service.
 */
using System.Runtime.InteropServices;

namespace KFdHtaraBD
{
    [ComVisible(true), Guid("5DC06DFA-0D58-4431-9D50-40F996EE9B44")]
    public interface IKFdHtara
    {
         void Set_Appserver(string host, string port);
         int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
         int Generic(object pDataIN, out object pDataOUT);
         System.DateTime BuscarFechaServidor();
         void ActualizarSalidas(string pStCodProg);
         void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
         int GenerarRMT(object pDataIN);
         void AsignaEmpresa(object pDataIN);
         int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
