/*
 * Exposes a remote gateway service to COM clients. Each public method turns COM variants into the
 * arrays the service contract expects, forwards the call over one shared channel, and converts any
 * error into a COMException. Set_Appserver must run first to build the channel, and ProgramLogin
 * then records its input so that InicializaServer can rebuild the channel and replay that login
 * when a call loses the connection. Several methods retry once after such a rebuild, while the
 * rest report the failure with the text in Message. Dispose closes or aborts the channel.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using ServiceGateway.ServiceReference;

namespace KNmPnepsBD
{
    /// <summary>
    /// AutoDual exposes the class's own members to COM alongside its interfaces, and the ProgId
    /// lets late-bound COM clients create it by name.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("BC83F3B2-685F-41E5-A22D-00E9529AE1E2")]
    [ProgId("KNmPnepsBD.KNmPneps")]
    public class KNmPneps : IKNmPneps, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy shared by every call. It stays null until Set_Appserver runs, so any
        /// earlier call fails inside its try block and surfaces as a COMException.
        /// </summary>
        private IGatewayService com;
        /// <summary>
        /// g_data_in holds the last login input for replay; g_data_out receives the output of a
        /// replayed login.
        /// </summary>
        private object g_data_in, g_data_out;
        /// <summary>
        /// g_server and g_service keep the endpoint so the channel can be rebuilt; g_Txterror
        /// receives a replayed login's error text.
        /// </summary>
        private string g_Txterror, g_server, g_service;
        /// <summary>
        /// Appended after the exception type name when a timeout or lost connection is reported to
        /// the caller without a retry.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #region  Inicialización server
        public KNmPneps()
        {
        }

        /// <summary>
        /// The contract requires a session, and a fresh channel starts without one, so this
        /// rebuilds the channel from the stored endpoint and replays the last login. A return of
        /// exactly 1 from ProgramLogin, which covers a second connection or timeout failure,
        /// becomes a COMException carrying its error text; any other code lets the caller go on to
        /// retry.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_server, g_service);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        public void Set_Appserver(string server, string service)
        {
            g_server = server;
            g_service = service;

            // Each call builds a new channel from server and service and replaces the reference
            // held in com, which every later call uses.
            com = new KactusDiscovery.ServiceWrapper<IGatewayService>(server, service).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #endregion

        #region AppServer

        /// <summary>
        /// A null result is returned as DBNull.Value, so the COM caller receives a database null
        /// rather than an empty variant.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return obj == null ? DBNull.Value : obj;
            }
            catch (FaultException fexc)
            {
                // FaultException derives from CommunicationException, so it has to be caught
                // first. Otherwise an error reported by the service itself would trigger a
                // reconnect and retry instead of reaching the caller.
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException)
            {
                // Only one reconnect and retry happens. The retried call sits outside any handler,
                // so a second failure propagates as the raw exception rather than as a
                // COMException.
                this.InicializaServer();

                object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                return obj == null ? DBNull.Value : obj;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();

                object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                return obj == null ? DBNull.Value : obj;
            }
            catch (Exception exc)
            {
                // The full type name is prefixed to the message with no separator between them.
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command becomes an empty string, and a DBNull parameter becomes an empty
            // string before it is wrapped below.
            if (CommandText == null) CommandText = "";

            if (Params is DBNull) Params = "";

            // The contract takes object[]. An array passes through as it is, while any single
            // value is wrapped. For example, DBNull becomes "" and then new object[] { "" }, and 5
            // becomes new object[] { 5 }.
            object[] list_params = Params is object[] && !(Params is DBNull) ? (object[])Params : new object[] { Params };

            try
            {
                // Params is reset to an empty string after the call, so anything the service
                // writes back into list_params does not reach the caller; RecsOut and OwnerData
                // do.
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref list_params, ref OwnerData); Params = "";
                return obj;
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException)
            {
                // Timeouts are retried here as well as lost connections, exactly as in
                // AS_ApplyUpdates.
                this.InicializaServer();
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref list_params, ref OwnerData); Params = "";
                return obj;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref list_params, ref OwnerData); Params = "";
                return obj;
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            // DBNull is replaced by a one-element array holding an empty string. Any other value
            // must already be object[], and because this cast runs before the try, a mismatch
            // escapes as an InvalidCastException instead of a COMException.
            object[] list_params = !(Data is DBNull) ? (object[])Data : new object[] { "" };

            try
            {
                return com.AS_DataRequest(ProviderName, list_params);
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();

                return com.AS_DataRequest(ProviderName, list_params);
            }
            catch (TimeoutException texc)
            {
                // Unlike AS_GetRecords, a timeout here is not retried. Only a lost connection
                // triggers the reconnect.
                throw new COMException(texc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                // Takes no input and follows the AS_DataRequest pattern: it retries on a lost
                // connection and reports a timeout with Message.
                return com.AS_GetProviderNames();
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException texc)
            {
                throw new COMException(texc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData travels both ways, so a value the service writes into it is handed
                // back to the COM caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException texc)
            {
                throw new COMException(texc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is passed through as received, with no array conversion.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException texc)
            {
                throw new COMException(texc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }
        /// <summary>
        /// This is the one app-server method with no reconnect. A lost connection is reported with
        /// its own text and a timeout with Message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException comexc)
            {
                throw new COMException(comexc.Message);
            }
            catch (TimeoutException texc)
            {
                throw new COMException(texc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }
        #endregion

        #region Programa

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The raw input is stored before the cast, so InicializaServer replays whatever
                // was last passed here, even when this login then fails.
                g_data_in = p_data_in;
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;

                int iResultado = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;

                return iResultado;
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException comexc)
            {
                // Connection and timeout failures are returned as code 1 with the exception text
                // instead of being thrown, and p_data_out is set to a boxed 0. InicializaServer
                // relies on this code to detect a failed replay.
                p_data_out = 0;
                p_txtError = comexc.Message;
                return 1;
            }
            catch (TimeoutException texc)
            {
                p_data_out = 0;
                p_txtError = texc.Message;
                return 1;
            }
            catch (Exception exc)
            {
                // Unlike the other methods, this message carries no exception type name.
                throw new COMException(exc.Message);
            }
        }
        #endregion

        #region Genericos

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataIN_AUX;

            // DBNull becomes a one-element array holding an empty string. Any other value must be
            // object[], and since this cast precedes the try, a bad value is not wrapped in a
            // COMException.
            pDataIN_AUX = pDataIN is DBNull == true ? new object[] { "" } : (object[])pDataIN;

            try
            {
                object[] pDataOUT_AUX;
                int iResultado = com.Generic(pDataIN_AUX, out pDataOUT_AUX);
                pDataOUT = pDataOUT_AUX;

                return iResultado;
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException comexc)
            {
                // No reconnect here: a lost connection and a timeout are both reported as the type
                // name followed by Message.
                throw new COMException(comexc.GetType().FullName + Message);
            }
            catch (TimeoutException texc)
            {
                throw new COMException(texc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // None of the methods from here through AsignaEmpresa retry, and their messages
                // join the type name and text with two spaces.
                return com.BuscarFechaServidor();
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException comexc)
            {
                throw new COMException(comexc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException texc)
            {
                throw new COMException(texc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException comexc)
            {
                throw new COMException(comexc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException texc)
            {
                throw new COMException(texc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument is reported as a
                // COMException naming InvalidCastException.
                object[] pArrPrograma_AUX = (object[])pArrPrograma;
                object[] pDataOUT_AUX;

                com.BuscarPathProgramaArreglo(pArrPrograma_AUX, pStParams, pStTipUsua, pStCodUsua, out pDataOUT_AUX);
                pDataOUT = pDataOUT_AUX;
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException comexc)
            {
                throw new COMException(comexc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException texc)
            {
                throw new COMException(texc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The same rule holds here: a failed cast is reported through the general handler.
                object[] pDataIN_AUX = (object[])pDataIN;
                return com.GenerarRMT(pDataIN_AUX);
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException comexc)
            {
                throw new COMException(comexc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException texc)
            {
                throw new COMException(texc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Nothing is returned to the caller; any service failure still surfaces as a
                // COMException.
                object[] pDataIN_AUX = (object[])pDataIN;
                com.AsignaEmpresa(pDataIN_AUX);
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException comexc)
            {
                throw new COMException(comexc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException texc)
            {
                throw new COMException(texc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // The input is cast again in each retry handler, because this local is scoped to
                // the try block.
                object[] pDataIN_AUX = (object[])pDataIN;
                object[] pDataOUT_AUX;
                int iResult = com.EjecutarSQL(pDataIN_AUX, out pDataOUT_AUX, out pStError);
                pDataOUT = pDataOUT_AUX;
                return iResult;
            }
            catch (FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (CommunicationException)
            {
                // Retries once after reconnecting, on either a lost connection or a timeout; a
                // second failure is not converted to a COMException.
                InicializaServer();
                object[] pDataIN_AUX = (object[])pDataIN;
                object[] pDataOUT_AUX;
                int iResult = com.EjecutarSQL(pDataIN_AUX, out pDataOUT_AUX, out pStError);
                pDataOUT = pDataOUT_AUX;
                return iResult;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] pDataIN_AUX = (object[])pDataIN;
                object[] pDataOUT_AUX;
                int iResult = com.EjecutarSQL(pDataIN_AUX, out pDataOUT_AUX, out pStError);
                pDataOUT = pDataOUT_AUX;
                return iResult;
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        #endregion 

        #region IDisposable Members

        public void Dispose()
        {
            // A faulted channel is aborted, because Close on a faulted channel throws. Otherwise
            // Close ends the session gracefully. Nothing happens if Set_Appserver never ran.
            if (com != null)
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
        }

        #endregion
    }
}
