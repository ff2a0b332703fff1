/*
 * Exposes an application server to COM clients by forwarding each call to a WCF channel and
 * turning every WCF error into a COMException. Set_Appserver must run first, because it builds the
 * channel held in com and stores the host and port. ProgramLogin should follow, since it stores
 * the login input in g_data_in. Several methods recover from a lost connection through
 * InicializaServer, which rebuilds the channel from those stored values, logs in again with the
 * stored input and then lets the caller retry the request once. Other methods only wrap the error,
 * so reconnect behaviour differs per method.
 */
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

namespace AppServerClient
{
    /// <summary>
    /// AutoDual generates a class interface that exposes every public member to COM late and early
    /// binding. The Guid and ProgId are the identities under which COM clients register and create
    /// the class.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("90FDF682-3C29-4FAA-B08A-B5393322B924")]
    [ProgId("KNmIcbdoBD.KNmIcbdo")]
    public class AppServerProxy : IAppServerProxy, IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs, so any earlier call fails with a NullReferenceException,
        /// which the general catch blocks report as a COMException.
        /// </summary>
        private ServiceReference.IAppServerWcf com;
        /// <summary>
        /// Holds the input of the last ProgramLogin call, so that InicializaServer can log in again
        /// with the same data after reconnecting.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Used by InicializaServer only as the out targets of the repeated login, together with
        /// g_Txterror, which carries its error text into the thrown exception.
        /// </summary>
        object g_data_out;
        String g_Txterror;
        /// <summary>
        /// Host and port are kept so that InicializaServer can rebuild a channel to the same
        /// server.
        /// </summary>
        String g_host;
        String g_port;

        /// <summary>
        /// A Spanish message saying the inactivity time was exceeded and the user must log in
        /// again. It is appended to the exception type name for timeouts and for some connection
        /// errors, sometimes after two spaces and sometimes with no separator.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Does no work, so a COM client can create the object with no arguments and then configure
        /// it through Set_Appserver.
        /// </summary>
        public AppServerProxy()
        {
        }

        /// <summary>
        /// Replaces the channel and repeats the login with the stored input. ProgramLogin reports
        /// connection and timeout failures by returning 1 rather than throwing, so a failed
        /// reconnect ends here as a COMException carrying the server's or channel's error text. It
        /// cannot recurse back into itself.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        public void Set_Appserver(String host, String port)
        {
            g_host = host;
            g_port = port;
            // Each call aborts the old channel and replaces it; the two values are also stored for
            // reconnecting.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<AppServerClient.ServiceReference.IAppServerWcf>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount,
          ref object OwnerData)
        {            
            // FaultException derives from CommunicationException, so its catch has to come first.
            // Otherwise server faults would trigger a reconnect and a resend instead of being
            // reported.
            try
            {
                object lobjValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is handed to COM as DBNull.Value rather than as a null reference.
                return lobjValue == null ? System.DBNull.Value : lobjValue;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // The retry sits outside the try, so if it fails again the exception reaches the
                // caller as it is, not wrapped in a COMException.
                InicializaServer();
                object lobjValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return lobjValue == null ? System.DBNull.Value : lobjValue;
            }
            catch (TimeoutException e)
            {
                // The server may already have applied the delta, so it is not sent again.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }   
        }

        public object AS_GetRecords(string ProviderName, int Count,
          out int RecsOut, int Options, string CommandText,
          ref object Params, ref object OwnerData)
        {
            // COM may pass a null string or DBNull. Both become empty strings before Params is
            // shaped into the object[] that the contract needs.
            if (CommandText == null)
                CommandText = "";
            if (Params is System.DBNull)
                Params = "";

            object[] arrArgs;
            // An array is passed on as it is, and any other value is wrapped. For example, Params
            // = 5 becomes { 5 }, and DBNull becomes { "" }.
            if (Params is object[])
                arrArgs = (object[])Params;
            else
            {
                arrArgs = new object[1];
                arrArgs[0] = Params;
            }
            try
            {
                Object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options,
                   CommandText, ref arrArgs, ref OwnerData);
                // Params is reset to an empty string after each successful call, so whatever the
                // server returns in arrArgs is not passed back to the caller.
                Params = "";
                return obj;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                Object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options,
                   CommandText, ref arrArgs, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (TimeoutException)
            {
                // Unlike the other methods, a timeout here also reconnects and repeats the read.
                InicializaServer();
                Object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options,
                   CommandText, ref arrArgs, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }          
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrArgs;
            // A non-null value that is not an object[] throws InvalidCastException here, before
            // the try, so it is not turned into a COMException. A null Data is passed on as a null
            // array.
            if (!(Data is System.DBNull))
                arrArgs = (object[])Data;
            else
            {
                // DBNull becomes a one-element array holding an empty string.
                arrArgs = new object[1];
                arrArgs[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arrArgs);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrArgs);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reading provider names has no side effects on the server, so repeating it after
                // a reconnect cannot apply anything twice.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType,
          ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public void AS_Execute(string ProviderName,
          string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the call, so it is kept even if this login fails.
                // InicializaServer will reuse it.
                g_data_in = p_data_in;
                object[] le_data_out;
                // The cast sits inside the try, so a non-array input ends in the general catch and
                // becomes a COMException.
                int retorno = com.ProgramLogin((object[])p_data_in, out le_data_out, out p_txtError);
                p_data_out = le_data_out;
                return retorno;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Connection loss and timeout are reported as a return value of 1, with p_data_out
                // set to the boxed integer 0 and the exception message in p_txtError, instead of
                // being thrown.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            
        }

        public int Generic(Object pDataIN, out object pDataOUT)
        {
            object[] arrArgs;            
            // DBNull becomes { "" }, and any other value is cast to object[] outside the try, so a
            // wrong type escapes as an InvalidCastException.
            if (pDataIN is System.DBNull)
            {
                arrArgs = new object[1];
                arrArgs[0] = "";
            }
            else
                arrArgs = (object[])pDataIN;            

            try
            {
                object[] le_data_out;
                int retorno = com.Generic(arrArgs, out le_data_out);
                pDataOUT = le_data_out;
                return retorno;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // A lost connection is reported with the same inactivity message as a timeout, and
                // no reconnect is attempted.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // The server's date is returned as the channel deserialises it, and failures are
                // never retried.
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                object[] le_data_out;
                // The server fills an object[], which is handed back boxed as an object so that
                // COM callers receive it through a plain out parameter.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out le_data_out);
                pDataOUT = le_data_out;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                // A non-array input fails the cast inside the try and is reported through the
                // general catch.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                // Like the other methods here without reconnect logic, every failure reaches the
                // COM caller as a COMException.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                object[] le_data_out;
                // The integer result and the error text come from the server unchanged. Only
                // transport failures are turned into exceptions.
                int retorno = com.EjecutarSQL((object[])pDataIN, out le_data_out, out pStError);
                pDataOUT = le_data_out;
                return retorno;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // After a lost connection the statement is sent once more on the new channel. A
                // second failure is not caught.
                InicializaServer();                
                object[] le_data_out;
                int retorno = com.EjecutarSQL((object[])pDataIN, out le_data_out, out pStError);
                pDataOUT = le_data_out;
                return retorno;
            }
            catch (TimeoutException e)
            {
                // The server may already have run the statement, so it is not run again.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        /// <summary>
        /// Does not clear com, so the object must not be used for calls after disposal.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted channel throws, so a faulted channel is aborted instead. Any
                // other state gets an orderly Close.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
        
    }
}
