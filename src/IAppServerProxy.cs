using Midas;
using System.Runtime.InteropServices;

namespace AppServerClient
{
    /// <summary>
    /// Operations this component adds on top of the data-provider interface; Set_Appserver must run
    /// first, and ProgramLogin before any call that may relogin on retry.
    /// </summary>
    [ComVisible(true)]
    [Guid("0DE316F0-6063-4F86-A677-D256EE212F01")]
    public interface IAppServerProxy  
    {

        #region "Métodos Propios"
        void Set_Appserver(string host, string port);
        /// <summary>
        /// A return of 1 signals failure, with the reason in p_txtError, a lost connection or a
        /// timeout included.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        #endregion                
    }
}
