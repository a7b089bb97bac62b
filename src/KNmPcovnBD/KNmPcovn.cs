/*
 * Exposes a remote data service to COM clients by forwarding each call to a WCF channel of
 * IPcovService, under the same name, after converting COM variants into object arrays.
 * Set_Appserver must run first to create that channel, and ProgramLogin keeps its input so that
 * InicializaServer can rebuild the channel and log in again. Several methods use this after a
 * communication error: AS_ApplyUpdates, AS_GetRecords, AS_DataRequest, AS_GetProviderNames,
 * AS_GetParams, AS_RowRequest and EjecutarSQL reconnect and repeat the call once. Most failures
 * reach the caller as COMException: server faults keep their own message, and timeouts and
 * communication errors get the fixed inactivity notice. Dispose closes the channel, or aborts it
 * if it has faulted.
 */
namespace KNmPcovnBD
{
    using System;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using KactusDiscovery;
    using PcovClient.ServiceReference;

    /// <summary>
    /// AutoDual gives the class a dual COM interface, so its public members, including those of
    /// Midas.IAppServer, are reachable through the ProgId.
    /// </summary>
    [ComVisible(true)]                
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("9AC47BD1-C9BC-476C-A285-4E793708F686")]
    [ProgId("KNmPcovnBD.KNmPcovn")]
    public class KNmPcovn: IKNmPcovn, Midas.IAppServer, IDisposable
    {
      
        /// <summary>
        /// Shared by every method. It is null until Set_Appserver runs, so a call made earlier
        /// fails with a NullReferenceException inside the try block, which reaches the caller as a
        /// COMException.
        /// </summary>
        IPcovService com;
        /// <summary>
        /// Appended after the exception type name for timeouts and, in most methods, for
        /// communication errors. Some methods join the two directly, giving
        /// "System.TimeoutException" followed at once by the text, and others put two spaces
        /// between them.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// The input of the last ProgramLogin, replayed by InicializaServer. The login outputs of
        /// that replay land in g_data_out and g_Txterror.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// The address and region of the last Set_Appserver, reused on every reconnect.
        /// </summary>
        string g_appserver;
        string g_region;
        /// <summary>
        /// Creates no channel; Set_Appserver has to be called before anything else.
        /// </summary>
        public KNmPcovn() 
        {     
        }

        /// <summary>
        /// Requires that Set_Appserver and ProgramLogin have both run once; otherwise it reconnects
        /// to null values and logs in with null input. A login result of 1, refused or failed, is
        /// raised to the caller as a COMException carrying the error text.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_appserver, g_region);
            // ProgramLogin stores its input again here, and since that input is g_data_in itself,
            // the stored login stays the same across reconnects.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        /// <summary>
        ///  Metodo para inicializar variables en el app server.
        /// </summary>
        /// <param name="valueA">
        ///  Direccion del appserver
        /// </param>
        /// <param name="valueB">
        ///  Nombre de la region.
        /// </param>
        public void Set_Appserver(string valueA, string valueB)
        {
            // Stored before the channel is built, so a reconnect uses the same values even if
            // building the channel throws.
            g_appserver = valueA;
            g_region = valueB;
            // Aborts the current channel, which after a dropped connection can't be closed, and
            // replaces it, so every later call goes through the new one.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<IPcovService>(valueA,valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

       

        /// <summary>
        ///  Metodo para liberar el dispose del wcf, es importante llamar este metodo cada vez que no se necesite utilizar la variable.
        /// </summary>
        public void Dispose()
        {
            // Abort is used on a faulted channel because WCF's Close throws on one. The field is
            // not cleared, so a later Set_Appserver still finds the old channel and aborts it
            // before replacing it.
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


        /// <summary>
        /// Retries once after a communication error. After a timeout it reconnects but raises the
        /// timeout without sending the delta again, as the server may already have applied it. A
        /// null result becomes DBNull so the COM caller gets an empty variant.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object retorno;
            try
            {
                retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return retorno == null ? System.DBNull.Value : retorno;
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this clause has to stay
                // above the next one. Server-side faults must not trigger a reconnect and resend;
                // they reach the caller with only the server's message.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // A refused login from InicializaServer, or a failure of the repeated call, leaves
                // the method as it is thrown, because exceptions raised inside a catch block are
                // not handled by the sibling catch clauses.
                InicializaServer();
                retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return retorno == null ? System.DBNull.Value : retorno;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // Any other error, such as a null channel, gets the type name and message joined
                // with no separator, e.g. "System.NullReferenceException" followed at once by the
                // text.
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
  
            object[] arrParams;
            object resultado;
            // The service receives an empty command rather than a null one.
            if (CommandText == null)
            {
                CommandText = "";
            }

            // DBNull can't be sent as an element, so it becomes "", which the else branch then
            // wraps as {""}.
            if (Params is System.DBNull)
            {
                Params = "";
            }

            // An object[] is sent as it is. Any single value is wrapped in a one-element array:
            // Params = 5 becomes {5}, and null becomes {null}.
            if (Params is object[] && (!(Params is System.DBNull)))
            {
                arrParams = (object[])Params;
            }
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }

     
            try
            {
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // The caller always gets "" back in Params, so any values the service writes into
                // arrParams are not returned.
                Params = "";
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                resultado= com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here reconnects and repeats the request once,
                // the same as a communication error does.
                InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrData;
            object v_retorno;

            // Null is not DBNull, and casting null to object[] gives null, so a null Data is sent
            // as a null array. This cast sits outside the try block, so a Data value that is not
            // an array reaches the caller as an InvalidCastException, not as a COMException.
            if (!(Data is System.DBNull))
            {
                arrData = (object[])Data;
            }
            else
            {
                // DBNull becomes {""}, the same placeholder that Generic uses.
                arrData = new object[1];
                arrData[0] = "";
            }


            try
            {
                v_retorno = com.AS_DataRequest(ProviderName, arrData);
                return v_retorno;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                v_retorno = com.AS_DataRequest(ProviderName, arrData);
                return v_retorno;
            }
            catch (TimeoutException e)
            {
                // Raised without reconnecting, so the next call goes through the same channel;
                // only a communication error on that call would rebuild it.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

           }

        public object AS_GetProviderNames()
        {
            object v_retorno;
            try
            {
                v_retorno = com.AS_GetProviderNames();
                return v_retorno;

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and repeats once, the same pattern as AS_DataRequest. A failure
                // inside this handler leaves the method as it is thrown.
                InicializaServer();
                v_retorno = com.AS_GetProviderNames();
                return v_retorno;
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
            object v_retorno;
            try
            {
                v_retorno = com.AS_GetParams(ProviderName, ref OwnerData);
                return v_retorno;

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // OwnerData is passed again as the caller supplied it, because the failed call
                // never returned a value for it.
                InicializaServer();
                v_retorno = com.AS_GetParams(ProviderName, ref OwnerData);
                return v_retorno;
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
            object v_retorno;
            try
            {
                v_retorno = com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
                return v_retorno;

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and repeats the row request once. A second failure propagates without
                // the COMException wrapping.
                InicializaServer();
                v_retorno = com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
                return v_retorno;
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
                // No reconnect on any error: a communication error is reported with only its own
                // message, and the call is not repeated.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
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

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            object[] arreglo;
            object[] arregloSalida;
            int retorno;
            try
            {
                // Stored before the cast, so InicializaServer later replays exactly this value,
                // even if it is not an array.
                g_data_in = p_data_in;
                 // Null passes the cast as a null array. DBNull or any non-array value throws
                 // InvalidCastException, which the last clause turns into a COMException.
                 arreglo = (object[])p_data_in;
                 retorno = com.ProgramLogin(arreglo, out arregloSalida,out p_txtError);
                p_data_out = arregloSalida;
                return retorno;
            }
            catch (FaultException e)
            {

                // No reconnect: when reached through InicializaServer, this COMException leaves
                // the retrying method's handler directly.
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // A boxed 0 is returned in place of the output array on failure, so callers should
                // check the result code before using p_data_out.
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
            catch (Exception e)
            {

                throw new COMException(e.Message);
            }
        }
      
        public int Generic( object pDataIN, out object pDataOUT)
        {
            object[] datosEntrada;
            int v_retorno;
            object[] datosSalida;
            // DBNull becomes {""}, a one-element array; null passes the cast as a null array.
            if (pDataIN is System.DBNull)
            {
                datosEntrada = new object[1];
                datosEntrada[0] = "";
            }
            else
            {
                datosEntrada = (object[])pDataIN;
            }

            try
            {
                v_retorno = com.Generic(datosEntrada, out datosSalida);
                pDataOUT = datosSalida;
                return v_retorno;
            }
            catch (FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // No retry: a dropped connection is reported to the caller as the inactivity
                // notice, the same as a timeout.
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
                // Returns the server's date and time as received.
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Fault messages pass through as they are. Other errors get the type name and text
                // joined by two spaces.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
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
                // Not repeated after any error; a lost connection surfaces as the inactivity
                // notice.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] retorno;
                // The cast sits inside the try block, so a non-array argument becomes a
                // COMException starting with "System.InvalidCastException".
                object[] pArr = (object[])pArrPrograma;
                 com.BuscarPathProgramaArreglo(pArr, pStParams, pStTipUsua, pStCodUsua, out retorno);
                // pDataOUT is assigned only on success, since every failure path throws.
                pDataOUT = retorno;
            }
            catch (FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
              
               throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        
        public int GenerarRMT( object pDataIN)
        {
            try
            {
               // Same inside-try cast as BuscarPathProgramaArreglo. The service's integer result
               // is returned unchanged.
               object[]  pDataARR = (object[])pDataIN;
               int retorno = com.GenerarRMT(pDataARR);
                return retorno;
            }
            catch (FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
              
               throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // A non-array argument fails here and is reported as a COMException with two
                // spaces between type name and message.
                object[] pData = (object[])pDataIN;
                com.AsignaEmpresa(pData);
            }
            catch (FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        /// <summary>
        /// The only method outside the AS_ family that reconnects and retries once, after a
        /// communication error. After a timeout it reconnects but raises the timeout without running
        /// the statement again, as the server may already have run it. The cast is repeated inside
        /// the handler, where the one in the try block does not count as done.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] entrada;
            int v_retorno;
            object[] salida;
            try
            {
                // DBNull is not mapped to {""} here, unlike Generic, so a DBNull argument ends in
                // the general handler.
                entrada = (object[])pDataIN;
                v_retorno = com.EjecutarSQL(entrada, out salida, out pStError);
                pDataOUT = salida;
                return v_retorno;

            }
            catch (FaultException e)
            {
                // pStError needs no value here, because this path throws instead of returning.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                entrada = (object[])pDataIN;
                v_retorno = com.EjecutarSQL(entrada, out salida, out pStError);
                pDataOUT = salida;
                return v_retorno;

            }
            catch (TimeoutException e)
            {
                InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        

        
    }
}
