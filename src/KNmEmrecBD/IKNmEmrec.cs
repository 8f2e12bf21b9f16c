/*
 * Declares the COM-visible contract that KNmEmrec implements by forwarding each call to a remote
 * service channel, casting the untyped object parameters to object arrays.
 */
using System.Runtime.InteropServices;
using System;
namespace KNmEmrecBD
{
    [ComVisible(true)]
    [Guid("23A700CB-953C-40C2-8408-4B622C02C984")]
    public interface IKNmEmrec
    {
        /// <summary>
        /// Must run before any other call, because it builds the channel they use and stores host
        /// and port for reconnecting.
        /// </summary>
        void Set_Appserver(string host, string port);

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
