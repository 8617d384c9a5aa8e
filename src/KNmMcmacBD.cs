/*
 * Exposes a remote WCF service to COM clients: KNmMcmac implements the COM-visible IServiceGateway
 * and Midas.IAppServer, and forwards each of their calls to a channel of IKNmMcmacWCF. Along the
 * way it reshapes COM values such as DBNull or a plain object into the object[] arguments the
 * contract takes. Set_Appserver must run first, because it builds the channel that every other
 * method reaches through the com field. ProgramLogin keeps its input so that InicializaServer can
 * rebuild the channel, log in again and retry the call once after a CommunicationException, and
 * after a TimeoutException for some methods. Other failures are rethrown as COMException, so the
 * COM caller receives an error with a message.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
namespace KNmMcmacBD
{
    /// <summary>
    /// The COM contract has a fixed Guid, so COM clients can bind to it. Arrays travel as object
    /// here, because COM hands them over as variants; the class casts them to the object[] that
    /// IKNmMcmacWCF expects.
    /// </summary>
    [ComVisible(true)]
    [Guid("8C1D5ADA-A9DF-4E30-9FFE-F98DC501910C")]
    public interface IServiceGateway
    {
        void Set_Appserver(string host, string port);
        /// <summary>
        /// Returns the server's result code. InicializaServer treats a result of 1 as a failed
        /// login and throws the returned error text.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,
                                       out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// Este objeto tiene la prioridad de manejar los estilos de wcf para la conexion de cliente para net framework 4.5.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("B006DB9C-0A43-4FFE-9416-792E29D29B10")]
    [ProgId("KNmMcmacBD.KNmMcmac")]
    public class KNmMcmac : IServiceGateway, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Stays null until Set_Appserver runs. Before that, each call fails with a
        /// NullReferenceException, which the general catch wraps as a COMException.
        /// </summary>
        private ServiceReference.IKNmMcmacWCF com;   //Apunta al Cliente
        /// <summary>
        /// Only ProgramLogin sets this field. InicializaServer reuses it to log in again on a new
        /// channel, because the contract's SessionMode.Required ties the server session to a single
        /// channel.
        /// </summary>
        private Object g_data_in;   //en caso que falle se vuelve a conectar al servidor en InicializaServer
        /// <summary>
        /// Receives the outputs of the re-login done by InicializaServer. The caller's own out
        /// values are not touched by it.
        /// </summary>
        private Object g_data_out;  //cuando se reconecta se vuelve a mandar las variables
        private String g_Txterror;
        private String g_host;
        private String g_port;
        /// <summary>
        /// This text is appended to the exception type name when a timeout or communication error
        /// is reported. For example, a timeout in BuscarFechaServidor yields
        /// "System.TimeoutException  El tiempo de inactividad ha sido superado, por favor ingrese
        /// nuevamente".
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// The constructor does nothing, so a new instance has no channel until Set_Appserver gives
        /// it host and port.
        /// </summary>
        public KNmMcmac()
        {
        }
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object tmp_pDataOUT;
            try
            {
                tmp_pDataOUT = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop passes to the
                // caller as a null variant instead of an empty object.
                if (tmp_pDataOUT == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return tmp_pDataOUT;
                }
            }
            catch (FaultException e)
            {
                // This catch comes before CommunicationException because FaultException derives
                // from it. The server's own fault text therefore reaches the caller unchanged,
                // without the type name prefix.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)  //en caso que se aborte
            {
                // InicializaServer swaps in a fresh channel and logs in again, so the single retry
                // below runs on a new session. The retry is outside any catch, so an exception
                // from it leaves the method with its own type.
                InicializaServer();
                tmp_pDataOUT = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (tmp_pDataOUT == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return tmp_pDataOUT;
                }
            }
            catch (TimeoutException)
            {
                // This method treats a timeout like a dropped connection and reconnects and
                // retries. AS_DataRequest and several others instead report the inactivity
                // message.
                InicializaServer();
                tmp_pDataOUT = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (tmp_pDataOUT == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return tmp_pDataOUT;
                }
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {

            // Null or DBNull inputs become empty strings before the call. For example, Params =
            // DBNull ends up as a_Params = [""].
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";
            object[] a_Params;
            // An object[] passes through as it is. Any other single value is wrapped in a
            // one-element array: for example, 5 becomes [5].
            if (Params is object[] && !(Params is DBNull))
                a_Params = (object[])Params;
            else
            {
                a_Params = new object[1];
                a_Params[0] = Params;
            }
            try
            {
                object tmp_pDataOUT = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref a_Params, ref OwnerData);
                // After the call, the caller's Params is reset to an empty string. The array the
                // server may have updated through ref a_Params is not copied back.
                Params = "";
                return tmp_pDataOUT;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)  //en caso que se aborte
            {
                InicializaServer();
                object tmp_pDataOUT = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref a_Params, ref OwnerData);
                Params = "";
                return tmp_pDataOUT;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object tmp_pDataOUT = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref a_Params, ref OwnerData);
                Params = "";
                return tmp_pDataOUT;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] a_Params;
            // The cast runs before the try block. A Data value that is neither DBNull nor object[]
            // therefore throws InvalidCastException directly, not a COMException.
            if (!(Data is DBNull))
                a_Params = (object[])Data;
            else
            {
                a_Params = new object[1];
                a_Params[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, a_Params);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)  //en caso que se aborte
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, a_Params);
            }
            catch (TimeoutException e)
            {
                // On a timeout there is no reconnect; the caller gets the exception type name
                // joined to the inactivity message.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)  //en caso que se aborte
            {
                // The call is retried once after a re-login; this method takes no arguments, so it
                // can be repeated as it is.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)  //en caso que se aborte
            {
                // OwnerData is passed by ref, so the retry sends whatever value the failed first
                // attempt left in it.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)  //en caso que se aborte
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Unlike the other AS_ methods, a CommunicationException here does not reconnect.
                // It is reported straight away as a COMException that carries the exception's own
                // message.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)  //en caso que se aborte
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        public void Set_Appserver(string host, string port)
        {
            // Host and port are kept so that InicializaServer can rebuild the channel with the
            // same endpoint after a failure.
            g_host = host;
            g_port = port;
            // The channel held before is aborted, as it may have dropped and Close could throw.
            if (com != null)
                ((IClientChannel)com).Abort();
            // The new channel comes from ServiceWrapper for this host and port. Any earlier server
            // session is gone, so a login is needed before session-bound calls.
            com = new ServiceWrapper<ServiceReference.IKNmMcmacWCF>(host, port).Channel;
        }

        public int ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError)
        {
            try
            {
                // The input is stored before the call, so even a failed login replaces what
                // InicializaServer will replay.
                g_data_in = p_data_in; //Copia en caso de volver a reconectar al servidor
                Object[] tmp_pDataOUT;
                int t = com.ProgramLogin((Object[])p_data_in, out tmp_pDataOUT, out p_txtError);
                p_data_out = tmp_pDataOUT;
                return t;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Network and timeout failures do not throw here. The method returns 0 with a
                // boxed 0 as data and the exception text as the error, so the COM caller can show
                // a message. Because of this, InicializaServer sees 0 rather than an exception
                // when the re-login fails on the network.
                p_data_out = 0;  //para manejar el errror en el delphi y mostrar mensajes 
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                // Exceptions other than faults, network errors and timeouts, such as an
                // InvalidCastException when p_data_in is not object[], reach the caller with only
                // their message, without the type name.
                throw new COMException(e.Message);
            }
        }

        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            Object[] tmp_pDataIN;
            // DBNull becomes a one-element array holding an empty string; otherwise the value must
            // already be object[]. The cast sits outside the try, so any other type throws
            // InvalidCastException uncaught.
            if (pDataIN is DBNull)
            {
                tmp_pDataIN = new Object[1];
                tmp_pDataIN[0] = "";
            }
            else
            {
                tmp_pDataIN = (Object[])pDataIN;
            }
            try
            {
                Object[] tmp_pDataOUT;
                int t = com.Generic(tmp_pDataIN, out tmp_pDataOUT);
                // The typed out array is copied into the object out parameter, because COM callers
                // receive it as a variant.
                pDataOUT = tmp_pDataOUT;
                return t;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Generic never reconnects; both network errors and timeouts are reported with the
                // inactivity message.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // From here on, the type name and the message are separated by two spaces, unlike
                // in the AS_ methods, which join them directly.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua,
                                       out Object pDataOUT)
        {
            try
            {
                Object[] tmp_pDataOUT;
                // The cast to object[] sits inside the try, so a wrong argument type is reported
                // through the general catch as a COMException naming InvalidCastException.
                com.BuscarPathProgramaArreglo((Object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out tmp_pDataOUT);
                pDataOUT = tmp_pDataOUT;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                // The server's integer result is returned unchanged; no reconnect is tried on any
                // failure.
                return com.GenerarRMT((Object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                // As in GenerarRMT, every failure becomes a COMException and the call is not
                // repeated.
                com.AsignaEmpresa((Object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError)
        {
            try
            {
                Object[] tmp_pDataOUT;
                // pStError is assigned by the service call itself; every path that returns sets it
                // through that call.
                int t = com.EjecutarSQL((Object[])pDataIN, out tmp_pDataOUT, out pStError);
                pDataOUT = tmp_pDataOUT;
                return t;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)  //en caso que se aborte
            {
                // A dropped connection leads to a re-login and one more run of the same statement;
                // a failure in that second run leaves the method without being wrapped.
                InicializaServer();
                Object[] tmp_pDataOUT;
                int t = com.EjecutarSQL((Object[])pDataIN, out tmp_pDataOUT, out pStError);
                pDataOUT = tmp_pDataOUT;
                return t;
            }
            catch (TimeoutException)
            {
                // Timeouts follow the same reconnect and retry path as dropped connections.
                InicializaServer();
                Object[] tmp_pDataOUT;
                int t = com.EjecutarSQL((Object[])pDataIN, out tmp_pDataOUT, out pStError);
                pDataOUT = tmp_pDataOUT;
                return t;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        private void InicializaServer()
        {

            // The channel is rebuilt first, because ProgramLogin needs a live channel. The order
            // of these two calls cannot be swapped.
            Set_Appserver(g_host, g_port);
            int retorno = ProgramLogin(g_data_in,out g_data_out, out g_Txterror);
            // Only a result of 1 is treated as a login failure here. The 0 that ProgramLogin
            // returns on a network error lets the caller go on to its retry.
            if (retorno == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                // Close on a faulted channel throws, so a faulted channel is aborted. Any other
                // channel is closed normally, which lets an open session end in an orderly way.
                if (channel.State == CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }
    }
}
