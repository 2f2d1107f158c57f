/*
 * Exposes a session-based WCF service to COM clients. KBpDprod implements the COM-visible
 * IKBpDprod interface and Midas.IAppServer, and forwards each call to the IKBpDprodWCF channel
 * held in com, turning COM variants into object arrays on the way. Set_Appserver must run first to
 * build the channel, and ProgramLogin next, because it stores the login payload that
 * InicializaServer later replays. Service faults and other errors become COMException. On
 * communication failures, and on timeouts in some methods, the channel is rebuilt, the login is
 * replayed and the call is repeated once.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KBpDprodBD.ServiceReference;
using KactusDiscovery;



namespace KBpDprodBD
{
    /// <summary>
    /// COM clients bind to this interface by its Guid, so adding, removing or reordering members
    /// changes what existing early-bound clients call; keep the signatures and their order stable.
    /// </summary>
    [Guid("4A540AE3-CB46-4E90-A02F-30CA5C62AC1E")]
    [ComVisible(true)]
    public interface IKBpDprod
    {
        void Set_Appserver(string servidor, string puerto);
        /// <summary>
        /// Returns 1 when the service cannot be reached, with the reason in p_txtError;
        /// InicializaServer treats that value as a failed login.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        Int32 GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual also publishes a class interface built from the public members, so adding or
    /// reordering public methods changes its layout for early-bound clients.
    /// </summary>
    [ComVisible(true)]
    [Guid("B7D019FF-86C3-4530-BC18-3BF712ED44B5")]
    [ProgId("KBpDprodBD.KBpDprod")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KBpDprod : IKBpDprod, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the service. It stays null until Set_Appserver runs, so any call made earlier
        /// fails with a NullReferenceException, which the general catch reports as a COMException
        /// whose text starts with System.NullReferenceException.
        /// </summary>
        IKBpDprodWCF com;
        /// <summary>
        /// Login payload stored by ProgramLogin and replayed by InicializaServer; g_data_out and
        /// g_Txterror only receive the outputs of the replayed login.
        /// </summary>
        private Object g_data_in;
        private Object g_data_out;
        private String g_Txterror;
        /// <summary>
        /// Endpoint from the last Set_Appserver call, reused when the channel is rebuilt after a
        /// failure.
        /// </summary>
        private String g_servidor;
        private String g_puerto;
        /// <summary>
        /// Fixed text telling the user that the inactivity time was exceeded and asking them to log
        /// in again. It replaces the exception's own message when a timeout or communication
        /// failure is reported.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #region AppServer Interface

        #region Midas.IAppServer Members

        /// <summary>
        /// Retries once after reconnecting on both CommunicationException and TimeoutException. If
        /// the reconnect or the retry fails, that exception is thrown from inside the catch block
        /// and reaches the caller unconverted, because sibling catch blocks do not catch it.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object retorna;
            try
            {
                retorna = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced by DBNull.Value so the COM caller receives a null
                // Variant instead of an empty one.
                if (retorna == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return retorna;
                }
            }
            catch (FaultException oEx)
            {
                // FaultException derives from CommunicationException, so it must be caught first.
                // A fault reported by the service is passed on with its message and never triggers
                // a reconnect.
                throw new COMException(oEx.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the channel and replays the stored login before repeating the call with
                // the same arguments.
                InicializaServer();
                retorna = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retorna == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return retorna;
                }
            }
            catch (TimeoutException)
            {
                InicializaServer();
                retorna = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retorna == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return retorna;
                }
            }

            catch (Exception ex)
            {
                // Any other error becomes a COMException whose text is the exception type name
                // followed directly by its message, with no separator, e.g.
                // System.InvalidCastException immediately followed by the cast message.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string. A DBNull Params becomes an empty
            // string, which the next step then wraps into an array.
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";

            object[] prms;
            // The contract takes object[]. An array is passed through unchanged, and any other
            // value is wrapped in a one-element array, e.g. Params = 7 becomes {7} and a DBNull
            // becomes {""}.
            if (Params is object[])
                prms = (object[])Params;
            else
            {
                prms = new object[1];
                prms[0] = Params;
            }

            object retorno;
            try
            {
                retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref prms, ref OwnerData);
                // Params is reset to an empty string after the call, so the caller never receives
                // prms back through Params.
                Params = "";
                return retorno;
            }
            catch (FaultException Ex)
            {
                throw new COMException(Ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref prms, ref OwnerData);
                Params = "";
                return retorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref prms, ref OwnerData);
                Params = "";
                return retorno;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data other than DBNull must already be an object array. The cast runs outside the try,
        /// so a scalar Data reaches the caller as an unconverted InvalidCastException. DBNull
        /// becomes a one-element array holding an empty string.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] datos;
            if (!(Data is DBNull))
                datos = (object[])Data;
            else
            {
                datos = new object[1];
                datos[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, datos);
            }
            catch (FaultException oEx)
            {
                throw new COMException(oEx.Message);
            }
            catch (CommunicationException)
            {
                // Only a communication failure leads to a reconnect and a single retry; a timeout
                // is reported with the session-expired text.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, datos);
            }
            catch (TimeoutException e)
            {
                // The text is the exception type name followed directly by Message, e.g.
                // System.TimeoutException and then the inactivity notice.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as AS_DataRequest: a reconnect and one retry on communication
        /// failure, and the session-expired text on timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException oEx)
            {
                throw new COMException(oEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by ref to the channel, so on success the service's value
                // replaces the caller's.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException oEx)
            {
                throw new COMException(oEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException oEx)
            {
                throw new COMException(oEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other IAppServer calls, no failure here triggers a reconnect. Every error,
        /// including a communication failure, surfaces as a COMException.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException oEx)
            {
                throw new COMException(oEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #endregion


        #region KBpDprodBD

        #region IKBpDprod Members

        /// <summary>
        /// Stores the endpoint first so InicializaServer can reuse it, then replaces com with the
        /// Channel of a new ServiceWrapper built for that host and port.
        /// </summary>
        public void Set_Appserver(string servidor, string puerto)
        {
            g_servidor = servidor;
            g_puerto = puerto;

            ServiceWrapper<IKBpDprodWCF> sw = new ServiceWrapper<IKBpDprodWCF>(servidor,puerto);
            com = sw.Channel;
        }

        #endregion

        /// <summary>
        /// Relies on earlier calls to Set_Appserver and ProgramLogin. Without a stored login,
        /// g_data_in is null and the replay sends a null array. When the replayed login returns 1,
        /// which ProgramLogin returns for communication or timeout failures, it throws a
        /// COMException with the login error text. Any other return value counts as success.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        public Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The payload is stored before the cast and the call, so even a failed login
                // leaves it available for later replays.
                g_data_in = p_data_in;
                object[] pDataIn = (object[])p_data_in;
                object[] pDataOut;
                Int32 iRetorno = com.ProgramLogin(pDataIn, out pDataOut, out p_txtError);
                p_data_out = pDataOut;
                return iRetorno;
            }
            catch (FaultException oEx)
            {
                throw new COMException(oEx.Message);
            }
            catch (CommunicationException e)
            {
                // A transport failure is returned as code 1, with p_data_out set to a boxed 0,
                // instead of being thrown. Because of this, InicializaServer can call this method
                // without recursing and raise the message itself.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// Does no retry: communication failures and timeouts both produce the session-expired
        /// text. The DBNull conversion and the cast run before the try, so a non-array pDataIN
        /// escapes as an InvalidCastException.
        /// </summary>
        public Int32 Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataIn;
            if (pDataIN is DBNull)
            {
                pDataIn = new object[1];
                pDataIn[0] = "";
            }
            else
                pDataIn = (object[])pDataIN;

            try
            {
                object[] pDataOut;
                int iRetorno = com.Generic(pDataIn, out pDataOut);
                pDataOUT = pDataOut;
                return iRetorno;
            }
            catch (FaultException oEx)
            {
                throw new COMException(oEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException oEx)
            {
                throw new COMException(oEx.Message);
            }
            catch (CommunicationException ex)
            {
                // From here through EjecutarSQL, messages put two spaces between the type name and
                // either the session-expired text, for transport failures, or the exception's own
                // message.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException oEx)
            {
                throw new COMException(oEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // pArrPrograma must be an object array. Here the cast is inside the try, so a
                // wrong type comes back as a COMException naming InvalidCastException.
                object[] headPrograma = (object[])pArrPrograma;
                object[] _pDataOUT;
                com.BuscarPathProgramaArreglo(headPrograma, pStParams, pStTipUsua, pStCodUsua, out _pDataOUT);
                pDataOUT = _pDataOUT;
            }
            catch (FaultException oEx)
            {
                throw new COMException(oEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public Int32 GenerarRMT(object pDataIN)
        {
            try
            {
                object[] objDatosIn = (object[])pDataIN;
                return com.GenerarRMT(objDatosIn);
            }
            catch (FaultException oEx)
            {
                throw new COMException(oEx.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pDataIn = (object[])pDataIN;
                com.AsignaEmpresa(pDataIn);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Like AS_ApplyUpdates, it retries once after reconnecting on a communication failure or a
        /// timeout. Each retry path casts the input again because the try block's variables are out
        /// of scope in the catch.
        /// </summary>
        public Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] objDatosIn = (object[])pDataIN;
                object[] objDatosOut;
                Int32 iRetorno = com.EjecutarSQL(objDatosIn, out objDatosOut, out pStError);
                pDataOUT = objDatosOut;
                return iRetorno;
            }
            catch (FaultException oEx)
            {
                throw new COMException(oEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                object[] objDatosIn = (object[])pDataIN;
                object[] objDatosOut;
                Int32 iRetorno = com.EjecutarSQL(objDatosIn, out objDatosOut, out pStError);
                pDataOUT = objDatosOut;
                return iRetorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                object[] objDatosIn = (object[])pDataIN;
                object[] objDatosOut;
                Int32 iRetorno = com.EjecutarSQL(objDatosIn, out objDatosOut, out pStError);
                pDataOUT = objDatosOut;
                return iRetorno;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion

        private void OnChannelFaulted(Object sender, EventArgs e)
        {

        }


        /// <summary>
        /// A faulted channel is aborted because calling Close on it throws. A channel in any other
        /// state is closed gracefully, and nothing is done if Set_Appserver never ran.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel canal = (IClientChannel)com;

                if (canal.State == CommunicationState.Faulted)
                {
                    canal.Abort();
                }
                else
                {
                    canal.Close();
                }
            }
        }
    }
}
