/*
 * Declares, under a fixed COM identity, the calls a COM client makes beyond the AppServer data
 * methods; KNmPcovn implements each one by forwarding it to a service channel.
 */
namespace KNmPcovnBD
{
    using System;
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// Clients bound to this GUID stop finding the interface if it changes.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    [System.Runtime.InteropServices.GuidAttribute("959AFAE7-54CB-4201-A043-FAB070658A2E")]
    public interface IKNmPcovn
    {
        /// <summary>
        /// Must be called before any other member, because the implementation builds its channel
        /// here.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);

        /// <summary>
        /// Returns 1, the failure code, with the error in p_txtError when the connection fails,
        /// rather than raising a COM error.
        /// </summary>
        int ProgramLogin(
                      object p_data_in,
                      out object p_data_out,
                      out string p_txtError);
        int Generic(
                            object pDataIN,
                            out  object pDataOUT);
        DateTime BuscarFechaServidor();
        
        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma,string pStParams,string pStTipUsua,string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);
        
        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
    }
