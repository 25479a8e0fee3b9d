/*
 * COM-visible contract for the calls outside the app-server interface; each takes or returns
 * loosely typed objects that the implementing class casts to arrays before forwarding to the
 * remote service.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPnepsBD
{
    [ComVisible(true)]
    [GuidAttribute("418CE220-5EE1-4C37-814A-2CF490D21446")]
    public interface IKNmPneps
    {
        void Set_Appserver(string server, string service);
        /// <summary>
        /// A return of 1 signals failure, with the reason in p_txtError.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
