/*
 * Exposes a WCF application-server contract to COM clients: each public method converts COM-style
 * arguments (DBNull, boxed arrays) into the service's object arrays, forwards the call over a
 * sessionful channel, and rethrows failures as COMException. Set_Appserver must run first to
 * create the channel and record host and port. ProgramLogin then records its input so
 * InicializaServer can rebuild the channel and replay the login. Only some methods do that and
 * retry once after a communication or timeout failure; the others just report the failure. Catch
 * order matters throughout, because FaultException derives from CommunicationException and must be
 * caught first.
 */
using System;
using System.ServiceModel;
using KactusDiscovery;
using System.Runtime.InteropServices;

namespace ComAppServerBridge
    {
    [ComVisible (true), Guid ("DFB76791-1945-426D-B9A8-B701DCFC0F9E"), ClassInterface (ClassInterfaceType.AutoDual), ProgId ("KNmFaForBD.KNmFaFor")]
    public class AppServerComAdapter: IAppServerComAdapter, Midas.IAppServer, IDisposable
        {
        /// <summary>
        /// Fixed user-facing text appended, after the exception's type name, when a timeout (or, in
        /// some methods, a communication failure) is reported instead of retried.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// The live service channel; null until Set_Appserver runs, and every forwarding method
        /// dereferences it. Set_Appserver and Dispose cast it to IClientChannel to abort or close
        /// it.
        /// </summary>
        private ServiceReference.IAppServerService com;

        /// <summary>
        /// Login input saved by ProgramLogin and replayed by InicializaServer on reconnect; the
        /// login output and error text land in the next two fields.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Host and port saved by Set_Appserver so InicializaServer can build a fresh channel to
        /// the same endpoint.
        /// </summary>
        private string g_host;
        private string g_port;

        #region *** Middleware methods ***
        /// <summary>
        /// Rebuilds the channel from the saved endpoint, then logs in again with the saved input.
        /// Only a login result of 1 raises an error here. ProgramLogin returns 0 on its own
        /// communication or timeout failures, so those do not stop the caller's retry.
        /// </summary>
        private void InicializaServer()
            {
            Set_Appserver(g_host, g_port);
            //conectando un clsXX desde el server
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                {
                throw new COMException(g_Txterror);
                }
            }

        /// <summary>
        /// Null results become DBNull.Value, which COM sees as a Null variant rather than Empty. A
        /// communication failure or timeout triggers one reconnect and a single repeat of the call.
        /// An exception from that repeat is not caught by these handlers.
        /// </summary>
        public object AS_ApplyUpdates (string ProviderName, object Delta, int MaxErrors, out
                                       int ErrorCount, ref object OwnerData)
            {
            object returnValue;
            try
                {
                returnValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (returnValue == null)
                    return System.DBNull.Value;
                return returnValue;
                }
            catch (FaultException e)
                {
                throw new COMException(e.Message);
                }
            catch (CommunicationException ec)
                {                    
                InicializaServer();                    
                returnValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (returnValue == null)
                    return System.DBNull.Value;
                return returnValue;
                }
            catch (TimeoutException et)
                {                    
                InicializaServer();
                returnValue=  com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (returnValue == null)
                    return System.DBNull.Value;
                return returnValue;
                }
            catch (Exception e)
                {
                // Any other exception is reported as its full type name joined directly to its
                // message, with no separator.
                throw new COMException(e.GetType().FullName + e.Message);
                }
            }

        public object AS_GetRecords (string ProviderName, int Count, out int RecsOut, int
                                     Options, string CommandText, ref object Params, ref object OwnerData)
            {
            //aqui controlar string empty 
            if (CommandText == null) CommandText = "";
            // A DBNull Params becomes "", which the array test below then wraps into a one-element
            // array {""}.
            if (Params is DBNull) Params = "";


            object[] pParams;

            // The service requires an object array, so a scalar is wrapped: Params = 5 gives
            // pParams = {5}, while an object[] passes through as is.
            if ((Params is Object[]) && !(Params is System.DBNull))
                pParams = (object[])Params;
            else
                {
                pParams = new Object[1];
                pParams[0] = Params;
                }
            object returnValue;
            try
                {
                returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                // The array the service hands back through pParams is not copied to the caller;
                // Params always returns as an empty string.
                Params = "";
                return returnValue;

                }
            catch (FaultException e)
                {
                throw new COMException(e.Message);
                }
            catch (CommunicationException ec)
                {
                // Reconnect, then repeat the request once with the same wrapped parameters.
                InicializaServer();                    
                returnValue= com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return returnValue;
                }
            catch (TimeoutException et)
                {
                InicializaServer();
                returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return returnValue;
                
                }
            catch (Exception e)
                {
                throw new COMException(e.GetType().FullName + e.Message);
                }
            }

        public object AS_DataRequest (string ProviderName, object Data)
            {
            Object[] data;
            // Data must be DBNull or an object array. The cast runs before the try, so any other
            // value fails with InvalidCastException rather than COMException. DBNull becomes the
            // one-element array {""}.
            if (!(Data is DBNull)) 
                data = (Object[])Data;
            else
                {
                data = new Object[1];
                data[0] = "";
                }   
            try
                {
                return com.AS_DataRequest(ProviderName, data);
                }
            catch (FaultException e)
                {
                throw new COMException(e.Message);
                }
            catch (CommunicationException ec)
                {
                // Only communication failures are retried after a reconnect; a timeout is reported
                // with the inactivity message below.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, data);
                    }
            catch (TimeoutException et)
                {
                // Message is, for example, "System.TimeoutException" immediately followed by the
                // fixed inactivity text.
                throw new COMException(et.GetType().FullName + Message);
                }
            catch (Exception e)
                {
                throw new COMException(e.GetType().FullName + e.Message);
                }
            }

        public object AS_GetProviderNames ()
            {
            try
                {
                return com.AS_GetProviderNames();
                }
            catch (FaultException e)
                {
                throw new COMException(e.Message);
                }
            catch (CommunicationException ec)
                {
                // Same policy as AS_DataRequest: reconnect and retry once on a communication
                // failure, report a timeout without retrying.
                InicializaServer();
                return com.AS_GetProviderNames();
                    }
            catch (TimeoutException et)
                {
                throw new COMException(et.GetType().FullName + Message);
                }
            catch (Exception e)
                {
                throw new COMException(e.GetType().FullName + e.Message);
                }
            }

        public object AS_GetParams (string ProviderName, ref object OwnerData)
            {
            try
                {
                return com.AS_GetParams(ProviderName, ref OwnerData);
                }
            catch (FaultException e)
                {
                throw new COMException(e.Message);
                }
            catch (CommunicationException ec)
                {
                // Reconnect and repeat once; OwnerData is passed by ref again to the new channel.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
                    }
            catch (TimeoutException et)
                {
                throw new COMException(et.GetType().FullName + Message);
                }
            catch (Exception e)
                {
                throw new COMException(e.GetType().FullName + e.Message);
                }
            }

        public object AS_RowRequest (string ProviderName, object Row, int RequestType, ref
                                     object OwnerData)
            {
            try
                {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
                }
            catch (FaultException e)
                {
                throw new COMException(e.Message);
                }
            catch (CommunicationException ec)
                {
                // Reconnect and repeat once with the same Row and RequestType.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
                    }
            catch (TimeoutException et)
                {
                throw new COMException(et.GetType().FullName + Message);
                }
            catch (Exception e)
                {
                throw new COMException(e.GetType().FullName + e.Message);
                }
            }

        public void AS_Execute (string ProviderName, string CommandText, ref object Params, ref
                                object OwnerData)
            {
            try
                {
                // No retry path here: a communication failure is rethrown with its own message,
                // and a timeout uses the inactivity text.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
                }
            catch (FaultException e)
                {
                throw new COMException(e.Message);
                }
            catch (CommunicationException ec)
                {
                throw new COMException(ec.Message);
                }
            catch (TimeoutException et)
                {
                throw new COMException(et.GetType().FullName + Message);
                }
            catch (Exception e)
                {
                throw new COMException(e.GetType().FullName + e.Message);
                }

            }
        #endregion

        #region      *** Methods ***
        /// <summary>
        /// Stores the input before casting, so InicializaServer can replay the login even if this
        /// call fails. A FaultException or any unexpected exception is rethrown as COMException. A
        /// communication failure or timeout instead returns 0, sets the output to a boxed 0 rather
        /// than an array, and passes the exception text back as the error.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
            {
            try
                {
                g_data_in = p_data_in;
                // A non-array argument throws InvalidCastException here, which the final catch
                // turns into a COMException.
                Object[] dataIn = (Object[])p_data_in;
                Object[] dataOut;
                int code =  com.ProgramLogin(dataIn, out dataOut, out p_txtError);
                p_data_out = dataOut;
                return code;
                }
            catch (FaultException ef)
                {
                throw new COMException(ef.Message);
                }
            catch (CommunicationException ec)
                {
                p_data_out = 0;
                p_txtError = ec.Message;
                return 0;
                }
            catch (TimeoutException et)
                {
                p_data_out = 0;
                p_txtError = et.Message;
                return 0;
                }
            catch (Exception e)
                {
                throw new COMException(e.Message);
                }
            }

        public Int32 Generic(Object pDataIN, out Object pDataOUT)
            {
            Object[] dataIn;
            // DBNull input is sent as {""}; anything else must be an object array, cast outside
            // the try.
            if (pDataIN is DBNull)
                {
                dataIn = new Object[1];
                dataIn[0] = "";
                }
            else
                dataIn = (Object[])pDataIN;

            try
                {
                Object[] dataOut;
                int value = com.Generic(dataIn, out dataOut);
                pDataOUT = dataOut;
                return value;
                }
            catch (FaultException ef)
                {
                throw new COMException(ef.Message);
                }
            catch (CommunicationException ec)
                {
                // A communication failure is reported with the fixed inactivity text rather than
                // its own message, and there is no reconnect.
                throw new COMException(ec.GetType().FullName + Message);
                }
            catch (TimeoutException et)
                {
                throw new COMException(et.GetType().FullName + Message);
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
               // Failures from here on are reported as type name, two spaces, then message; none
               // of these methods reconnect.
               return com.BuscarFechaServidor();                   
                }
            catch (FaultException ef)
                {
                throw new COMException(ef.Message);
                }
            catch (CommunicationException ec)
                {
                throw new COMException(ec.GetType().FullName + "  " + Message);
                }
            catch (TimeoutException et)
                {
                throw new COMException(et.GetType().FullName + "  " + Message);
                }
            catch (Exception e)
                {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
                }
            }

        public void ActualizarSalidas(String pStCodProg)
            {
            try
                {
                com.ActualizarSalidas(pStCodProg);
                }
            catch (FaultException ef)
                {
                throw new COMException(ef.Message);
                }
            catch (CommunicationException ec)
                {
                throw new COMException(ec.GetType().FullName + "  " + Message);
                }
            catch (TimeoutException et)
                {
                throw new COMException(et.GetType().FullName + "  " + Message);
                }
            catch (Exception e)
                {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
                }

            }
        public void BuscarPathProgramaArreglo(System.Object pArrPrograma, System.String pStParams, System.String pStTipUsua, System.String pStCodUsua, out System.Object pDataOUT)
            {
            try
                {
                // The program array must be an object[]; a failed cast ends in the general catch
                // and is reported as a COMException.
                object[] dataIn = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(dataIn, pStParams, pStTipUsua, pStCodUsua, out object[] dataOut);
                pDataOUT = dataOut;
                
                }
            catch (FaultException ef)
                {
                throw new COMException(ef.Message);
                }
            catch (CommunicationException ec)
                {
                throw new COMException(ec.GetType().FullName + "  " + Message);
                }
            catch (TimeoutException et)
                {
                throw new COMException(et.GetType().FullName + "  " + Message);
                }
            catch (Exception e)
                {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
                }
            }

        public int GenerarRMT(System.Object pDataIN)
            {
            try
                {
                // Casts the input to the object array the service expects, then returns the
                // service's integer result unchanged.
                object[] dataIn = (object[])pDataIN;
                return com.GenerarRMT(dataIn);
                }
            catch (FaultException ef)
                {
                throw new COMException(ef.Message);
                }
            catch (CommunicationException ec)
                {
                throw new COMException(ec.GetType().FullName + "  " + Message);
                }
            catch (TimeoutException et)
                {
                throw new COMException(et.GetType().FullName + "  " + Message);
                }
            catch (Exception e)
                {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
                }
            }

        public void AsignaEmpresa(object pDataIN)
            {
            try
                {
                // The input must be an object array; nothing comes back to the caller on success.
                Object[] data = (Object[])pDataIN;
                com.AsignaEmpresa(data);
                }
            catch (FaultException ef)
                {
                throw new COMException(ef.Message);
                }
            catch (CommunicationException ec)
                {
                throw new COMException(ec.GetType().FullName + "  " + Message);
                }
            catch (TimeoutException et)
                {
                throw new COMException(et.GetType().FullName + "  " + Message);
                }
            catch (Exception e)
                {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
                }
            }

        /// <summary>
        /// Forwards the caller's SQL request array and returns the server's result code together
        /// with its output array and error text. Unlike the other methods in this region, it
        /// reconnects and retries once on both communication failures and timeouts.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
            {
            try
                {
                Object[] dataIn = (Object[])pDataIN;
                int value = com.EjecutarSQL(dataIn, out Object[] dataOut, out pStError);
                pDataOUT = dataOut;
                return value;
                }
            catch (FaultException ef)
                {
                throw new COMException(ef.Message);
                }
            catch (CommunicationException ec)
                {
                InicializaServer();
                // The array is cast again because the one cast in the try block is out of scope
                // here.
                Object[] dataIn = (Object[])pDataIN;
                int value = com.EjecutarSQL(dataIn, out Object[] dataOut, out pStError);
                pDataOUT = dataOut;
                return value;
                }
            catch (TimeoutException et)
                {
                InicializaServer();
                Object[] dataIn = (Object[])pDataIN;
                int value = com.EjecutarSQL(dataIn, out Object[] dataOut, out pStError);
                pDataOUT = dataOut;
                return value;
                }
            catch (Exception e)
                {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
                }
            }
        #endregion

        /// <summary>
        /// The values are stored so InicializaServer can recreate the channel after a failure. Each
        /// call aborts the current channel and replaces it.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
            {
            g_host = valueA;
            g_port = valueB;
            // Abort rather than Close: Abort does not throw on a faulted channel and releases it
            // at once.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<ComAppServerBridge.ServiceReference.IAppServerService>(valueA, valueB).Channel;
            }

        private void OnChannelFaulted (object sender, EventArgs e)
            {
            }

        /// <summary>
        /// Closes the channel gracefully unless it is faulted, because Close on a faulted channel
        /// throws; a faulted channel is aborted instead. Nothing happens if Set_Appserver never
        /// ran.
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
