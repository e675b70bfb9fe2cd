/*
 * Declares the COM-visible contract for the service client, with a fixed interface Guid. Array
 * arguments are typed as plain Object so COM callers can pass variants; KRlArexp casts them to
 * object[] before forwarding them to the service.
 */
using System;
using System.Runtime.InteropServices;
namespace KRlArexpBD
{

    [ComVisible(true)]
    [Guid("5DB0BCD1-BFF5-4C6D-9A10-A384C191B864")]

    public interface IKRlArexp
    {

        void Set_Appserver(string host, string port);

        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);

        int Generic(Object pDataIN, out Object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);

        int GenerarRMT(Object pDataIN);

        void AsignaEmpresa(Object pDataIN);

        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);


    }

}
