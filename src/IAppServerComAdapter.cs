/*
 * Declares the COM-visible operations that AppServerComAdapter adds beyond its data-provider
 * methods: endpoint setup, login, and the class-specific service calls it forwards.
 */
using System;
using System.Runtime.InteropServices;

namespace ComAppServerBridge
    {
   [ComVisible (true), Guid ("AD8B6E93-63FB-4D68-B005-75A36FE23CB2")]   
    public interface IAppServerComAdapter
        {
        /// <summary>
        /// Must be called before any other member, because it creates the channel the rest use.
        /// </summary>
        void Set_Appserver (string valueA, string valueB);

        //Class specific methods
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        Int32 Generic(Object pDataIN, out Object pDataOUT);    
        DateTime BuscarFechaServidor();
        void ActualizarSalidas (String pStCodProg);
        void BuscarPathProgramaArreglo(System.Object pArrPrograma, System.String pStParams, System.String pStTipUsua, System.String pStCodUsua, out System.Object pDataOUT);
        int GenerarRMT(System.Object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        }
    }
