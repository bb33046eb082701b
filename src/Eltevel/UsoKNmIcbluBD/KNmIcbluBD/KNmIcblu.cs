/*
 * Wraps a WCF service channel in a COM class, so COM clients reach the remote service through one
 * object. Set_Appserver builds the channel and remembers the server and port. ProgramLogin
 * remembers its input, and InicializaServer replays both to rebuild the session. Each method
 * forwards its call to the channel and turns WCF exceptions into COMException. AS_ApplyUpdates,
 * AS_GetRecords and EjecutarSQL reconnect and retry on both communication failures and timeouts.
 * AS_DataRequest, AS_GetProviderNames, AS_GetParams and AS_RowRequest retry only on communication
 * failures. The other methods never retry.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmIcbluBD.ServiceReference;

namespace KNmIcbluBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("DF06D43B-89FC-40D4-AF15-885C7798DA66")]
    [ProgId("KNmIcbluBD.KNmIcblu")]
    public class KNmIcblu : IKNmIcblu, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Service channel that all calls share. It stays null until Set_Appserver runs, and each
        /// reconnect replaces it.
        /// </summary>
        private IKNmIcbluWCF com;
        /// <summary>
        /// Login input kept by ProgramLogin, so that InicializaServer can log in again with the
        /// same data after a reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output and error text of the replayed login. The error text becomes the
        /// COMException message when the replay returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and port kept by Set_Appserver, so that InicializaServer can rebuild the channel
        /// without the caller.
        /// </summary>
        private string g_servidor;
        private string g_puerto;

        /// <summary>
        /// Inactivity message that replaces the exception text for timeouts and for some
        /// communication failures.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmIcblu()
        {
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // A null result becomes DBNull.Value. COM interop marshals DBNull.Value as a Null
                // variant, where plain null would give an Empty one.
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // before the CommunicationException one. If it moved below, a service fault would
                // start a reconnect instead of reporting the service's message.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The retry runs inside the catch block. If it fails a second time, its exception
                // leaves the method as raised and is not wrapped in a COMException.
                InicializaServer();
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Null CommandText and DBNull Params are made into empty strings before the call.
            if (CommandText == null)
                CommandText = "";

            if (Params is DBNull)
                Params = "";

            // The service needs an array. A single value is wrapped: DBNull first becomes "" and
            // then {""}, and 5 becomes {5}. An object[] is passed through unchanged.
            object[] parametros = Params as object[] ?? new object[] { Params };

            object resultado;
            try
            {
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                // The caller always gets Params back as "". Values the service writes back into
                // parametros are not copied to it.
                Params = "";
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            // DBNull becomes {""}. Any other value is cast to object[] before the try block, so a
            // value that is not an array throws InvalidCastException without COMException
            // wrapping.
            object[] datos = Data is DBNull ? new object[] { "" } : (object[])Data;

            try
            {
                return com.AS_DataRequest(ProviderName, datos);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, datos);
            }
            catch (TimeoutException ex)
            {
                // Here a timeout is not retried. It becomes the exception type name followed
                // directly by the inactivity message, with no separator.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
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

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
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

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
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

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // AS_Execute never reconnects. Communication failures and timeouts go straight
                // back to the caller as COMException.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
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

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the service call, so InicializaServer has it for
                // later replays even if this login fails.
                g_data_in = p_data_in;
                object[] salida;
                int resultado = com.ProgramLogin((object[])p_data_in, out salida, out p_txtError);
                p_data_out = salida;
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // On a communication failure or timeout, the method throws nothing. It returns 0,
                // sets the out data to a boxed 0, and puts the exception text in the error out
                // parameter.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            // Like AS_DataRequest, it maps DBNull to {""}. Communication failures and timeouts are
            // not retried, and both report the inactivity message.
            object[] datos = pDataIN is DBNull ? new object[] { "" } : (object[])pDataIN;

            try
            {
                object[] salida;
                int resultado = com.Generic(datos, out salida);
                pDataOUT = salida;
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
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
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // From here down, messages join the type name and the text with two spaces. Every
                // transport failure in these methods shows the inactivity message and is not
                // retried.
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

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] salida;
                // The cast to object[] is inside the try block, so a wrong argument type reaches
                // the caller as a COMException carrying the type name.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out salida);
                pDataOUT = salida;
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

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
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

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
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

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] salida;
            int resultado;
            try
            {
                // The cast to object[] is inside the try block, so a wrong input type becomes a
                // COMException here. The retries below reuse the same pDataIN.
                resultado = com.EjecutarSQL((object[])pDataIN, out salida, out pStError);
                pDataOUT = salida;
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // If this retry throws, its exception leaves the method as raised. On the second
                // failure, pDataOUT and pStError stay unassigned for the caller.
                resultado = com.EjecutarSQL((object[])pDataIN, out salida, out pStError);
                pDataOUT = salida;
                return resultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                resultado = com.EjecutarSQL((object[])pDataIN, out salida, out pStError);
                pDataOUT = salida;
                return resultado;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private void InicializaServer()
        {
            // Rebuilds the channel from the saved server and port, then logs in again with the
            // saved input. This needs Set_Appserver and ProgramLogin to have run earlier.
            Set_Appserver(g_servidor, g_puerto);

            // Only a result of 1 counts as a failed re-login. A communication failure or timeout
            // inside ProgramLogin returns 0, so no exception is thrown and the caller's retry
            // still runs.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            // Replaces the channel with a new one taken from ServiceWrapper's Channel property.
            // Calling it again swaps the channel for every later call.
            com = new KactusDiscovery.ServiceWrapper<IKNmIcbluWCF>(pStServidor, pStPuerto).Channel;
        }

        public void Dispose()
        {
            // Does nothing if Set_Appserver was never called.
            if (com == null)
                return;

            IClientChannel canal = (IClientChannel)com;
            // On a WCF channel in the Faulted state, Close throws, so a faulted channel is aborted
            // instead. Any other state is closed normally.
            if (canal.State == CommunicationState.Faulted)
            {
                canal.Abort();
                return;
            }

            canal.Close();
        }
    }
}
