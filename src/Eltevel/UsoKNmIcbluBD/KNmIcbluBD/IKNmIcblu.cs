/*
 * COM-visible contract for the non-provider calls of KNmIcblu: choosing the server, login, generic
 * calls, server date and SQL execution. Set_Appserver must come first, because it creates the
 * service channel every other method uses.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmIcbluBD
{
    [ComVisible(true)]
    [Guid("815FA750-DC71-4EA8-AFF1-3AFEB75D8D48")]
    public interface IKNmIcblu
    {
        void Set_Appserver(string pStServidor, string pStPuerto);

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
