/*
 * Exposes a COM object that forwards each call from a COM client to a remote WCF service through
 * one channel held in com. Along the way it turns COM-style arguments such as DBNull or single
 * values into the object arrays the service contract expects. Set_Appserver must run first to
 * build the channel, and then ProgramLogin, whose input is kept so the session can be rebuilt.
 * Service faults and other errors reach the caller as COMException. On a lost connection some
 * methods call InicializaServer, which rebuilds the channel, replays the stored login and retries
 * the call once, while the others only report the failure.
 */
using System;
using System.Linq;
using Midas;
using KactusDiscovery;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KBiFactoBD.ServiceReference;

namespace KBiFactoBD
{
    /// <summary>
    /// Makes the class creatable from COM under a fixed class GUID and ProgId, and AutoDual also
    /// exposes its public members through a generated dual interface.
    /// </summary>
    [ComVisibleAttribute(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("B0E10B2C-1412-4977-8400-4A60BD924D92")]
    [ProgId("KBiFactoBD.KBiFacto")]
    public class KBiFacto : IKBiFacto, IAppServer, IDisposable
    {
        /// <summary>
        /// The service channel, which stays null until Set_Appserver runs and is replaced on every
        /// Set_Appserver call, including the one InicializaServer makes during a reconnect.
        /// </summary>
        private IKBiFactoWCF com;
        //PARAMETROS CONFIGURACION REESTABLECIMIENTO DEL SERVICIO
        private object g_data_in;
        /// <summary>
        /// Receives the output of the login that InicializaServer replays.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text of the replayed login, which becomes the COMException message when that login
        /// returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Endpoint last passed to Set_Appserver, reused unchanged when reconnecting.
        /// </summary>
        private string g_servidor;
        private string g_puerto;


        /// <summary>
        /// Inactivity-timeout text added after the exception type name when a timeout, or in some
        /// methods a communication failure, is reported instead of retried.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Configura que el servidor se reinicie, en caso que dispute una excepción de tipo communicationException o TimeOutException
        /// </summary>
        private void InicializaServer()
        {
            // The channel is rebuilt first because ProgramLogin has to run on the new channel, so
            // these two steps cannot be swapped.
            Set_Appserver(g_servidor, g_puerto);
            // A return of 1 throws COMException with the login's error text, and that exception
            // leaves the caller's catch block unwrapped. If the replay itself hits a communication
            // failure or timeout, ProgramLogin returns 0 and nothing is thrown here.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }



        /// <summary>
        /// Forwards a delta to the service and retries once after InicializaServer on a
        /// communication failure or timeout. An exception thrown from that retry leaves its catch
        /// block as is, because the sibling catch clauses of the same try never see it.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object l_mret = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop marshals as a null variant
                // rather than an empty one.
                if (l_mret == null)
                    return DBNull.Value;
                else
                    return l_mret;
            }
            catch (FaultException e1)
            {
                // FaultException is caught before CommunicationException because it derives from
                // it. In the other order a service-side fault would trigger a reconnect and replay
                // instead of reaching the caller with the fault's message.
                throw new System.Runtime.InteropServices.COMException(e1.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object l_mret = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (l_mret == null)
                    return DBNull.Value;
                else
                    return l_mret;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object l_mret = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (l_mret == null)
                    return DBNull.Value;
                else
                    return l_mret;
            }
            catch (Exception e)
            {
                // Type name and message are joined with no separator, so an InvalidCastException
                // yields "System.InvalidCastException" followed directly by its message text.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalises the COM arguments into the object array the service takes as Params, and then
        /// follows the same reconnect-and-retry-once policy as AS_ApplyUpdates.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null) { CommandText = ""; }
            if (Params is System.DBNull) { Params = ""; } //Los repartidores envian DBNull, es necesario que sea ""
            object[] l_arr;
            // An array in Params is passed as is, and any other value is wrapped in a one-element
            // array. For example, Params = 7 sends [7], DBNull sends [""] and null sends [null].
            if (Params is object[] && !(Params is System.DBNull))
            {
                l_arr = (object[])Params;
            }
            else
            {
                l_arr = new object[1];
                l_arr[0] = Params;
            }

            try
            {
                // The service may rewrite l_arr through ref, but that value never reaches the
                // caller.
                Object l_mret = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_arr, ref OwnerData);
                Params = ""; // HACK PARA QUE NO ENVIE LOS PARAMETROS DEVUELTOS POR EL APP SERVER ( LOS CONVIERTE EN LA SIGUIENTE "ORDEN" )
                return l_mret;

            }
            catch (FaultException e1)
            {
                throw new System.Runtime.InteropServices.COMException(e1.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The retry after InicializaServer sends the same l_arr and clears Params just as
                // the first attempt does.
                Object l_mret = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_arr, ref OwnerData);
                Params = "";
                return l_mret;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                Object l_mret = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref l_arr, ref OwnerData);
                Params = "";
                return l_mret;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Unlike AS_GetRecords, this retries once only after a communication failure, while a
        /// timeout is reported with Message and not retried.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            //Force a conversion for the parametters from a Basic Invocation
            object[] l_arr;
            if (!(Data is System.DBNull)) //Ahora se considera el caso de que se reciba DBNull,  anteriormente se recibía un objeto vacío (new Object())
            {
                // Any other value is cast directly, so null passes as a null array. A non-array
                // value throws InvalidCastException here, before the try, so it reaches the caller
                // without COMException wrapping.
                l_arr = (object[])Data;
            }
            else
            {
                // DBNull is sent as a one-element array holding an empty string.
                l_arr = new object[1];
                l_arr[0] = "";
            }

            try
            {
                return this.com.AS_DataRequest(ProviderName, l_arr);
            }
            catch (FaultException e1)
            {
                throw new System.Runtime.InteropServices.COMException(e1.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_DataRequest(ProviderName, l_arr);
            }
            catch (TimeoutException e3)
            {
                throw new System.Runtime.InteropServices.COMException(e3.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same policy as AS_DataRequest: one reconnect and retry on a communication failure, and a
        /// timeout reported with Message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException e1)
            {
                throw new System.Runtime.InteropServices.COMException(e1.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException e3)
            {
                throw new System.Runtime.InteropServices.COMException(e3.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same policy as AS_DataRequest, with OwnerData returned as the service's ref value from
        /// whichever attempt completes.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e1)
            {
                throw new System.Runtime.InteropServices.COMException(e1.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e3)
            {
                throw new System.Runtime.InteropServices.COMException(e3.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same policy as AS_DataRequest: one reconnect and retry on a communication failure, and a
        /// timeout reported with Message.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e1)
            {
                throw new System.Runtime.InteropServices.COMException(e1.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e3)
            {
                throw new System.Runtime.InteropServices.COMException(e3.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Never reconnects: a communication failure is reported with only its own message, and a
        /// timeout with Message. Params and OwnerData come back as the service's ref values, unlike
        /// AS_GetRecords, which blanks Params.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e1)
            {
                throw new System.Runtime.InteropServices.COMException(e1.Message);
            }
            catch (CommunicationException e2)
            {
                throw new System.Runtime.InteropServices.COMException(e2.Message);
            }
            catch (TimeoutException e3)
            {
                throw new System.Runtime.InteropServices.COMException(e3.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

      

        /// <summary>
        /// Opens the session on the current channel, so Set_Appserver must have run first. Unlike
        /// the other methods, a communication failure or timeout does not throw: it returns 0 with
        /// p_data_out set to 0 and the exception message in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                
                 // Stored before the cast so that InicializaServer replays exactly what the caller
                 // passed, even if the cast then fails.
                 g_data_in = p_data_in;

                // The input must be an object array, and any other type throws
                // InvalidCastException, reported as COMException with its message only.
                object[] pDataIN = (object[]) p_data_in;
                object[] pDataOUT;
                int l_mret = this.com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return l_mret;
            }
            catch (FaultException e1)
            {
                throw new System.Runtime.InteropServices.COMException(e1.Message);
            }
            catch (CommunicationException e2)
            {
                p_data_out = 0;
                p_txtError = e2.Message;
                return 0;
            }
            catch (TimeoutException e3)
            {
                p_data_out = 0;
                p_txtError = e3.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }

        /// <summary>
        /// Never reconnects: communication failures and timeouts are both reported with Message,
        /// which asks the user to log in again.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] l_arr;
            if (pDataIN is System.DBNull) //Ahora se considera el caso de que se reciba DBNull,  anteriormente se recibía un objeto vacío (new Object())
            {
                l_arr = new object[1];
                l_arr[0] = "";
            }
            else
                l_arr = (object[])pDataIN;

            try
            {

                object[] l_data_out;
                int l_ret = this.com.Generic(l_arr, out l_data_out);
                pDataOUT = l_data_out;
                return l_ret;
            }
            catch (FaultException e1)
            {
                throw new System.Runtime.InteropServices.COMException(e1.Message);
            }
            catch (CommunicationException e2)
            {
                throw new System.Runtime.InteropServices.COMException(e2.GetType().FullName + this.Message);
            }
            catch (TimeoutException e3)
            {
                throw new System.Runtime.InteropServices.COMException(e3.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's date and time. This method and those down to AsignaEmpresa never
        /// reconnect and report errors as the type name, two spaces, then Message or the
        /// exception's own message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException e1)
            {
                throw new System.Runtime.InteropServices.COMException(e1.Message);
            }
            catch (CommunicationException e2)
            {
                throw new System.Runtime.InteropServices.COMException(e2.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e3)
            {
                throw new System.Runtime.InteropServices.COMException(e3.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e1)
            {
                throw new System.Runtime.InteropServices.COMException(e1.Message);
            }
            catch (CommunicationException e2)
            {
                throw new System.Runtime.InteropServices.COMException(e2.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e3)
            {
                throw new System.Runtime.InteropServices.COMException(e3.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        /// <summary>
        /// Casts the program array for the service and hands back its output array as a plain
        /// object for COM. A non-array input is reported as COMException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrPrograma = (object[])pArrPrograma;
                object[] lobj_data_out;
                this.com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out lobj_data_out);
                pDataOUT = lobj_data_out;
            }
            catch (FaultException e1)
            {
                throw new System.Runtime.InteropServices.COMException(e1.Message);
            }
            catch (CommunicationException e2)
            {
                throw new System.Runtime.InteropServices.COMException(e2.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e3)
            {
                throw new System.Runtime.InteropServices.COMException(e3.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The input must be an object array, and the service's integer result is returned
        /// unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] arrPars = (object[])pDataIN;
                return this.com.GenerarRMT(arrPars);
            }
            catch (FaultException e1)
            {
                throw new System.Runtime.InteropServices.COMException(e1.Message);
            }
            catch (CommunicationException e2)
            {
                throw new System.Runtime.InteropServices.COMException(e2.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e3)
            {
                throw new System.Runtime.InteropServices.COMException(e3.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Sends the cast array to the service and returns nothing, so success shows only as the
        /// absence of an exception.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] l_data = (object[])pDataIN;
                this.com.AsignaEmpresa(l_data);
            }
            catch (FaultException e1)
            {
                throw new System.Runtime.InteropServices.COMException(e1.Message);
            }
            catch (CommunicationException e2)
            {
                throw new System.Runtime.InteropServices.COMException(e2.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e3)
            {
                throw new System.Runtime.InteropServices.COMException(e3.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Like AS_ApplyUpdates, this retries once after InicializaServer on a communication
        /// failure or timeout. pStError and pDataOUT come from whichever attempt completes.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
              try
            {           
                 object[] l_data = (object[])pDataIN;
                object[] lobj_data_out;
                int l_ret = this.com.EjecutarSQL(l_data, out lobj_data_out, out pStError);
                pDataOUT = lobj_data_out;
                return l_ret;
            }
            catch (FaultException e1)
            {
                throw new System.Runtime.InteropServices.COMException(e1.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The input is cast again because the first cast's local is scoped to the try
                // block.
                object[] l_data = (object[])pDataIN;
                object[] lobj_data_out;
                int l_ret = this.com.EjecutarSQL(l_data, out lobj_data_out, out pStError);
                pDataOUT = lobj_data_out;
                return l_ret;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] l_data =(object[])pDataIN;
                object[] lobj_data_out;
                int l_ret = this.com.EjecutarSQL(l_data, out lobj_data_out, out pStError);
                pDataOUT = lobj_data_out;
                return l_ret;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


    /// <summary>
    /// Only stores the endpoint and swaps the channel without logging in, which is why
    /// InicializaServer follows it with ProgramLogin.
    /// </summary>
    public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            // Kept so that InicializaServer can rebuild a channel to the same endpoint.
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            // Aborts the previous channel, which may be faulted, and replaces it. Every later call,
            // and any reconnect, uses this channel.
            if (this.com != null) ((IClientChannel)this.com).Abort();
            this.com = new ServiceWrapper<IKBiFactoWCF>(pStServidor, pStPuerto).Channel;            
        }

        /// <summary>
        /// Leaves com null, so Set_Appserver has to run before any forwarding call.
        /// </summary>
        public KBiFacto()
        {
        }

        void OnChannelFaulted(Object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Closes the channel gracefully unless it is faulted, since WCF cannot close a faulted
        /// channel and it has to be aborted instead. Does nothing if Set_Appserver never ran.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                if (((IClientChannel)this.com).State == CommunicationState.Faulted)
                    ((IClientChannel)this.com).Abort();
                else
                    ((IClientChannel)this.com).Close();
            }
        }

    }
}
