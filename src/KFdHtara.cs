/*
 * Exposes a WCF session service to COM clients. Each public method casts the COM variant arguments
 * to the object arrays the service contract expects, forwards the call over one shared channel,
 * and turns failures into COMException. Set_Appserver must run first to build the channel, and
 * ProgramLogin next. ProgramLogin's input is kept so that InicializaServer can rebuild the channel
 * and replay the login after a transport failure. Several methods reconnect this way after a
 * CommunicationException or TimeoutException and retry once; the others report the inactivity
 * message instead. Dispose closes or aborts the channel.
 */
using System;
using System.Resources;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using KactusDiscovery;
using KFdHtaraBD.ServiceReference;

namespace KFdHtaraBD
{
    /// <summary>
    /// AutoDual and the ProgId let COM clients create the object by name and call every public
    /// member, including the IAppServer methods, through a dual class interface.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("16098BC0-A2BC-4965-96A7-52A6D9E37CD7")]
    [ProgId("KFdHtaraBD.KFdHtara")]
    public class KFdHtara : IKFdHtara, IDisposable, IAppServer
    {
        /// <summary>
        /// Channel proxy for the session contract. It is null until Set_Appserver runs, so any call
        /// before that fails with a NullReferenceException, which the final catch of each method
        /// wraps as COMException.
        /// </summary>
        private IKFdHtaraWCF com;
        /// <summary>
        /// Text that follows the exception type name when a method reports a lost connection or a
        /// timeout instead of retrying.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Last login input, stored by ProgramLogin and replayed by InicializaServer; it stays null
        /// until a login has run.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of the login replayed by InicializaServer; no other code in this
        /// class reads it.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text of the replayed login, used as the COMException message when that login
        /// returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Endpoint saved by Set_Appserver so that InicializaServer can rebuild the channel against
        /// the same server.
        /// </summary>
        private string g_host;
        private string g_port;
        #region methodsIAppServer
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            System.Object complexResult;
            try
            {
                // A null result is turned into DBNull.Value, so the COM caller receives a null
                // variant rather than nothing.
                complexResult = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (complexResult == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return complexResult;
                }
            }
            catch (System.ServiceModel.FaultException fe)
            {
                // FaultException derives from CommunicationException, so this clause must come
                // first. A fault reported by the service is passed on as COMException and does not
                // trigger a reconnect.
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Rebuilds the channel and replays the login, then retries once. The retry sits
                // outside the try, so a second failure leaves as the raw WCF exception.
                // InicializaServer itself throws COMException if the replayed login returns 1.
                InicializaServer();
                complexResult = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (complexResult == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return complexResult;
                }
            }
            catch (System.TimeoutException te)
            {
                // A timeout gets the same single reconnect and retry as a lost connection.
                InicializaServer();
                complexResult = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (complexResult == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return complexResult;
                }
            }
            catch (System.Exception e)
            {
                // Any other error, such as a null channel, reaches COM as the exception type name
                // joined directly to its message.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // COM may pass null or DBNull for optional arguments. They are replaced with empty
            // strings so the service always receives a string command and a non-null parameter
            // array.
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params == DBNull.Value)
            {
                Params = "";
            }
            object[] ObjParam = null;
            // The contract takes object[], so a non-array value is wrapped into a one-element
            // array. For example, DBNull becomes "" above and then [""], 5 becomes [5], and an
            // array passes through unchanged.
            if (Params is object[] && Params != DBNull.Value)
            {
                ObjParam = (object[])Params;
            }
            else
            {
                ObjParam = new object[1];
                ObjParam[0] = Params;
            }

            System.Object complexResult;
            try
            {
                complexResult = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ObjParam, ref OwnerData);
                // The ref argument is reset to an empty string after the call, so parameter values
                // the service writes back into ObjParam are not handed back to the COM caller.
                Params = "";
                return complexResult;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Same reconnect and single retry as AS_ApplyUpdates; the retry reuses the already
                // wrapped ObjParam.
                InicializaServer();
                complexResult = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ObjParam, ref OwnerData);
                Params = "";
                return complexResult;
            }
            catch (System.TimeoutException te)
            {
                InicializaServer();
                complexResult = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ObjParam, ref OwnerData);
                Params = "";
                return complexResult;
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] ObjParams = null;
            // DBNull is sent as [""]. Any other value is cast to object[], and because the cast
            // sits before the try, a non-array argument leaves as InvalidCastException rather than
            // COMException.
            if (!(Data is DBNull))
            {
                ObjParams = (object[])Data;
            }
            else
            {
                ObjParams = new object[1];
                ObjParams[0] = "";
            }
            try
            {
                return this.com.AS_DataRequest(ProviderName, ObjParams);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Only a lost connection is retried here, once, after rebuilding the channel and
                // replaying the login.
                InicializaServer();
                return this.com.AS_DataRequest(ProviderName, ObjParams);
            }
            catch (System.TimeoutException te)
            {
                // A timeout is not retried; it reports the type name followed by the inactivity
                // message.
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                // Returns the provider list from the service, with the same
                // retry-on-lost-connection, report-on-timeout handling as AS_DataRequest.
                return this.com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // The service may change OwnerData through the ref parameter; the retry after a
                // reconnect passes the same variable again.
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Passes Row and RequestType through without any casting; error handling matches
                // AS_GetParams.
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Unlike the other IAppServer methods, a lost connection is not retried here; it
                // becomes a COMException carrying the transport's own message.
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion
        #region methodsIKFdHtara
        /// <summary>
        /// Returns the service result. Result 1 is treated as a failed login by InicializaServer;
        /// a communication error or a timeout also returns 1, with the transport's message.
        /// The input is kept for later reconnects even if the call fails.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The store happens before the cast, so even a non-array input is kept for replay,
                // and the cast failure then reaches COM through the last catch.
                this.g_data_in = p_data_in;

                Object[] pObjData = (Object[])p_data_in;
                Object[] pObjOUT = null;
                // ProgramLogin never calls InicializaServer, so its replay from there cannot
                // recurse.
                int Result = this.com.ProgramLogin(pObjData, out pObjOUT, out p_txtError);
                p_data_out = pObjOUT;
                return Result;
            }
            catch (FaultException fe)
            {
                // A fault from the service is not a transport failure, so it is thrown rather than
                // returned as 1.
                throw new COMException(fe.Message);
            }
            catch (CommunicationException e)
            {
                // The out value must be assigned on every returning path; here it is a boxed 0,
                // not an array, so after result 1 the caller has no output array to read.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        #region Funciones genericas
        /// <summary>
        ///Metodo Generic.
        ///se comunicara con el Wcf
        /// </summary>
        /// <param name="pDataIN"></param>
        /// <param name="pDataOUT"></param>
        /// <returns></returns>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pObjDataIN;
            // A DBNull argument becomes the one-element array [""]. Any other value is cast before
            // the try, so a non-array argument leaves as InvalidCastException rather than
            // COMException.
            if(pDataIN is DBNull)
            {
                pObjDataIN = new object[1];
                pObjDataIN[0] = "";
            }
            else
            {
                pObjDataIN = (Object[])pDataIN;
            }

            try
            {
                Object[] pObjDataOUT = null;
                int Result = this.com.Generic(pObjDataIN, out pObjDataOUT);
                pDataOUT = pObjDataOUT;
                return Result;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException e)
            {
                // No reconnect here: both lost connections and timeouts report the type name
                // joined to the inactivity message.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        ///Metodo BuscarFechaServidor.
        ///se comunicara con el Wcf
        ///Devuelve la fecha del servidor
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Returns the service's DateTime. Its errors put two spaces between the type name
                // and the message, unlike the AS_ methods.
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        ///Metodo ActualizarSalidas.
        ///se comunicara con el Wcf
        /// </summary>
        /// <param name="pStCodProg"></param>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Forwards the program code and returns nothing; failures are reported, never
                // retried.
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        ///Metodo BuscarPathProgramaArreglo.
        ///se comunicara con el Wcf
        ///Devuelve un arreglo con el path de los progrman que se buscan
        /// </summary>
        /// <param name="pArrPrograma"></param>
        /// <param name="pStParams"></param>
        /// <param name="pStTipUsua"></param>
        /// <param name="pStCodUsua"></param>
        /// <param name="pDataOUT"></param>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument arrives as COMException
                // carrying InvalidCastException's type name and message.
                Object[] pObjArrPrograma = (Object[])pArrPrograma;
                Object[] pObjDataOUT;
                this.com.BuscarPathProgramaArreglo(pObjArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pObjDataOUT);
                // The out value is assigned only on success; every catch below throws, so no
                // failed path returns.
                pDataOUT = pObjDataOUT;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        ///Metodo GenerarRMT.
        ///se comunicara con el Wcf
        /// </summary>
        /// <param name="pDataIN"></param>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Returns the service's integer result unchanged, with the same error handling as
                // BuscarPathProgramaArreglo.
                Object[] pObjDataIN = (Object[])pDataIN;
                return this.com.GenerarRMT(pObjDataIN);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        ///Metodo AsignaEmpresa.
        ///se comunicara con el Wcf
        ///Asiganará a la conexion en uso la BD de la empresa correspondiente
        /// </summary>
        /// <param name="pDataIN"></param>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                Object[] pObjDataIN = (Object[])pDataIN;
                // InicializaServer replays only the login, not this call, so after a reconnect
                // elsewhere the new session has not received this assignment.
                this.com.AsignaEmpresa(pObjDataIN);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        ///Metodo EjecutarSQL.
        ///se comunicara con el Wcf
        ///Ejecutará una sentencia
        ///Le Pasas la sentencia
        ///Devuelve el resultado de la sentencia
        ///Devuelve el error si es que este se provoca
        /// </summary>
        /// <param name="pDataIN"></param>
        /// <param name="pDataOUT"></param>
        /// <param name="pStError"></param>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {

            object[] pObjData;
            int Result;
            try
            {
                // The cast sits inside the try, so a non-array input becomes COMException through
                // the last catch.
                pObjData = (Object[])pDataIN;
                object[] pObjDataOUT;
                Result = this.com.EjecutarSQL(pObjData, out pObjDataOUT, out pStError);
                pDataOUT = pObjDataOUT;
                return Result;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException e)
            {
                // After rebuilding the channel and replaying the login, the statement is sent once
                // more on the new session. A second failure propagates unwrapped because the retry
                // is outside the try.
                InicializaServer();
                pObjData = (Object[])pDataIN;
                object[] pObjDataOUT;
                Result = this.com.EjecutarSQL(pObjData, out pObjDataOUT, out pStError);
                pDataOUT = pObjDataOUT;
                return Result;
            }
            catch (TimeoutException te)
            {
                // A timeout takes the same reconnect-and-retry path as a lost connection.
                InicializaServer();
                pObjData = (Object[])pDataIN;
                object[] pObjDataOUT;
                Result = this.com.EjecutarSQL(pObjData, out pObjDataOUT, out pStError);
                pDataOUT = pObjDataOUT;
                return Result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion Funciones genericas
        #endregion

        //metodos-----------------------------------------------------
        private void InicializaServer()
        {
            // Rebuilds the channel from the saved endpoint, which aborts the old one, and then
            // replays the saved login. g_host, g_port and g_data_in are filled only by
            // Set_Appserver and ProgramLogin, so those must have run before.
            Set_Appserver(g_host, g_port);
            // The replayed login writes the same input back into g_data_in and overwrites the
            // output and error fields.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                // A replay result of 1 aborts the caller's retry, carrying the login's error text,
                // which for a transport failure is that exception's message.
                throw new COMException(g_Txterror);                
            }
        }

        public void Set_Appserver(string host, string port)
        {
            // Saved before the channel is built, so that a later InicializaServer reconnects to
            // the same endpoint.
            g_host = host;
            g_port = port;
            // A new channel replaces the old one; the previous channel is aborted, as it may be faulted.
            if (this.com != null)
            {
                ((ICommunicationObject)this.com).Abort();
            }
            // Only the endpoint is passed on. Nothing from the old session is carried over on this
            // side, which is why InicializaServer follows this call with a replayed login.
            this.com = new ServiceWrapper<IKFdHtaraWCF>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {            
            
        }
        
        public void Dispose()
        {
            // There is nothing to release if Set_Appserver never ran.
            if (this.com != null)
            {
                // Close on a faulted channel throws, so a faulted channel is aborted instead;
                // otherwise Close lets the session end in an orderly way.
                if (((IClientChannel)this.com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();
                }
                else
                {
                    ((IClientChannel)this.com).Close();
                }
            }
        }
    }
}
