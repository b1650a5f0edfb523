/*
 * Declares the COM-visible interface, with a fixed GUID, through which COM clients set the service
 * endpoint, log in, and send data, SQL and program requests to the remote service.
 */
using System;
using System.Runtime.InteropServices;

namespace KBiFactoBD
{
    [GuidAttribute("9D5988DD-9460-4557-941E-5E0B95C1E27E")]
    [ComVisibleAttribute(true)]
    public interface IKBiFacto
    {        
        /// <summary>
        /// In the implementation this builds the channel, so it has to run before every other
        /// member.
        /// </summary>
        void Set_Appserver(string pStServidor, string pStPuerto);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }

}
