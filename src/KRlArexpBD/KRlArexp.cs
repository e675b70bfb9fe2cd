/*
 * Exposes a remote WCF service to COM clients, both as a provider-style app server and as a set of
 * business calls, and forwards each method to the single channel held in com. Set_Appserver builds
 * that channel and keeps the host and port. ProgramLogin keeps its input. With both saved,
 * InicializaServer can rebuild the channel and log in again after a connection failure or timeout,
 * and some methods then retry once. Arguments arrive from COM as untyped objects and are cast or
 * wrapped into object arrays. Most caught failures are rethrown as a COMException whose text
 * depends on the exception type.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using System.ServiceModel;
using KRlArexpBD.ServiceReference;


namespace KRlArexpBD
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [Guid("21469818-C0C6-44E7-9849-31B0EDAD4656")]
    [ProgId("KRlArexpBD.KRlArexp")]

    public class KRlArexp: IDisposable, IKRlArexp, Midas.IAppServer 
    {
        /// <summary>
        /// This is the channel to the service. It stays null until Set_Appserver runs, so no other
        /// member can succeed before that call, and InicializaServer replaces it after a connection
        /// failure.
        /// </summary>
        IKRlArexpWCF com;
        /// <summary>
        /// ProgramLogin saves its login input here so InicializaServer can replay the same login on
        /// a new channel. g_data_out and g_Txterror only receive that replay's outputs.
        /// </summary>
        Object g_data_in;
        Object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Spanish text saying the inactivity time was exceeded and asking the user to log in
        /// again. Most paths that report a timeout or connection failure without retrying use it in
        /// place of the exception's own message.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        string g_host;
        string g_port;

        public KRlArexp()
        {
        }
        /// <summary>
        /// The contract requires a session, so a fresh channel needs a new login before further
        /// calls. A login result of 1 raises a COMException carrying the error text. That exception
        /// then reaches the caller of the retrying method, and the retry does not run.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) { throw new System.Runtime.InteropServices.COMException(g_Txterror); }
        }

        #region MIDAS COMPONENTS

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            try
            {
                object lc_result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // COM clients receive the result as a Variant. A null reply is therefore turned
                // into DBNull.Value, which arrives as a Null variant rather than an empty one.
                return (lc_result==null)?System.DBNull.Value:lc_result;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // first. A fault is an error reported by the service; it is passed on as its
                // message alone and must not trigger the reconnect below.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // A broken connection leads to a rebuilt channel, a new login and one more
                // attempt. The timeout clause below does the same. The retry runs outside the try,
                // so a second failure reaches the caller unwrapped.
                InicializaServer();
                object lc_result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (lc_result == null) ? System.DBNull.Value : lc_result;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object lc_result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (lc_result == null) ? System.DBNull.Value : lc_result;
            }
            catch (Exception ex)
            {
                // The full type name is joined to the message with no separator, for example
                // System.InvalidCastException directly followed by its message text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Params may arrive from COM as DBNull, as a single value or as an array, and is
        /// normalized to the object[] the contract requires. A null CommandText is sent as an empty
        /// string.
        /// </summary>
        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            // DBNull becomes an empty string first and is then wrapped like any single value,
            // giving Parameter = { "" }.
            if (Params is System.DBNull)
            {
                Params = "";
            }

            object[] Parameter;

            // A non-array value is wrapped in a one-element array: Params = 5 gives { 5 }, and a
            // null Params gives { null }. An existing array is passed through unchanged.
            if (!(Params is object[]) || Params is System.DBNull)
            {
                Parameter = new object[1];
                Parameter[0] = Params;
            }
            else
            {
                Parameter = (object[])Params;
            }

            try
            {
                object lc_result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parameter, ref OwnerData);
                // On success the caller's Params always comes back as an empty string. Changes the
                // service makes to Parameter are not copied back.
                Params = "";
                return lc_result;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object lc_result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parameter, ref OwnerData);
                Params = "";
                return lc_result;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object lc_result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parameter, ref OwnerData);
                Params = "";
                return lc_result;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object[]. The cast runs before the try, so it is not covered
        /// by the conversions to COMException below.
        /// </summary>
        public Object AS_DataRequest(string ProviderName, System.Object Data)
        {
            object[] Parameter;
            if (!(Data is System.DBNull))
            {
                Parameter = (object[])Data;
            }
            else
            {
                // DBNull becomes { "" }, the same shape AS_GetRecords sends for a missing
                // parameter.
                Parameter = new object[1];
                Parameter[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, Parameter);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Only connection failures get the reconnect and single retry here. A timeout is
                // reported at once with the inactivity text.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Parameter);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Uses the same retry rules as AS_DataRequest: one reconnect and retry on a connection
        /// failure, and no retry on a timeout.
        /// </summary>
        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData travels both ways. The retry rules match AS_GetProviderNames.
        /// </summary>
        public Object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// RequestType and Row are passed through unchanged. The retry rules match AS_GetParams.
        /// </summary>
        public Object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This method never retries. A connection failure is reported with the transport's own
        /// message, and a timeout with the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
                return;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Keeps the endpoint for later rebuilds and replaces com with a new channel built by
        /// ServiceWrapper.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            com = new ServiceWrapper<IKRlArexpWCF>(host, port).Channel;
        }

        /// <summary>
        /// Returns the service's result code, which InicializaServer treats as failure when it is
        /// 1. The input is saved before the call, even if the call then fails, so a later reconnect
        /// repeats this login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] data_out;
                Int32 my_result = com.ProgramLogin((object[])p_data_in, out data_out, out p_txtError);
                p_data_out = data_out;
                return my_result;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Connection failures and timeouts are not thrown here. They come back as code 1,
                // with the exception message as the error text and a boxed 0 as the data, so
                // InicializaServer raises its own COMException.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }


        /// <summary>
        /// A DBNull input becomes { "" }; any other input must be an object[], and that cast runs
        /// before the try. Nothing is retried: connection failures and timeouts both report the
        /// inactivity text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] lda = (pDataIN is System.DBNull) ? new object[1] { "" } : (object[])pDataIN;
            try
            {
                object[] pDataOUT_local;
                int my_result = com.Generic(lda, out pDataOUT_local);
                pDataOUT = pDataOUT_local;
                return my_result;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);

            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Failures are never retried. The rethrown text puts two spaces between the type name and
        /// the message, for example System.TimeoutException, two spaces, then the inactivity text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// Returns nothing. Error handling matches BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// pArrPrograma must be an object[]. The array the service returns is handed back through
        /// pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] data_out;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out data_out);
                pDataOUT = data_out;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Casts pDataIN to object[] and returns the service's integer result, with no retry.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Casts pDataIN to object[] and forwards it, with no result and no retry.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's result code, with the output array in pDataOUT and the error text
        /// in pStError. Like the record and update methods, it reconnects and retries once after a
        /// connection failure or timeout.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError)
        {
            try
            {
                object[] lda_result;
                Int32 my_result = com.EjecutarSQL((object[])pDataIN, out lda_result, out pStError);
                pDataOUT = lda_result;
                return my_result;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] lda_result;
                Int32 my_result = com.EjecutarSQL((object[])pDataIN, out lda_result, out pStError);
                pDataOUT = lda_result;
                return my_result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] lda_result;
                Int32 my_result = com.EjecutarSQL((object[])pDataIN, out lda_result, out pStError);
                pDataOUT = lda_result;
                return my_result;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }



        void OnChannelFaulted(object sender, EventArgs e)
        {


        }

        /// <summary>
        /// A faulted WCF channel throws if it is closed, so it is aborted instead; a channel in any
        /// other state gets an orderly Close. The casts assume the channel object implements
        /// IClientChannel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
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
