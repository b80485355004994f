namespace KNmRdepcBD
{
    using System;
    using System.Runtime.InteropServices;
    using KactusDiscovery;
    using System.ServiceModel;


    #region Interface
    // Interface
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.GuidAttribute("B4BCCC4E-9F96-4422-B469-7E0345453D92")]
    public interface IAppServerComClient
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
    #endregion

    #region Implementation
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("FE80C876-E357-4879-9CD2-B35FFFDD688B")]
    [System.Runtime.InteropServices.ProgId("KNmRdepcBD.KNmRdepc")]
    public class KNmRdepc :
     IAppServerComClient,
     Midas.IAppServer,
     IDisposable
    {
        private KNmRdepcBD.ServiceReference.IKNmRdepcWCF com;
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        private string g_servidor;
        private string g_puerto;

        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }


        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                Object data_return;
                data_return = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data_return == null)
                {
                    return DBNull.Value;
                }

                return data_return;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                Object data_return;
                data_return = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data_return == null)
                {
                    return DBNull.Value;
                }

                return data_return;

            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            if (Params is DBNull)
            {
                Params = "";
            }



            object[] newparams;
            if ((Params is object[]) && !(Params is DBNull))
            {
                newparams = (object[])Params;
            }
            else
            {
                newparams = new object[1] { Params };
            }

            Object data_return;
            try
            {
                
                data_return = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref newparams, ref OwnerData);
                Params = "";
                return data_return;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                data_return = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref newparams, ref OwnerData);
                Params = "";
                return data_return;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                data_return = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref newparams, ref OwnerData);
                Params = "";
                return data_return;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] newparams;

            if (!(Data is DBNull))
            {
                newparams = (object[])Data;
            }
            else
            {
                newparams = new object[1] { "" };
            }

            try
            {
                return com.AS_DataRequest(ProviderName, newparams);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, newparams);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)  
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }


        #region InterfaceImplementation
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = (new ServiceWrapper<KNmRdepcBD.ServiceReference.IKNmRdepcWCF>(pStServidor, pStPuerto)).Channel;
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {

                g_data_in = p_data_in;

                object[] pDataOUT;
                int retorno = com.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0 ;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] newp_DataIN;
            if (pDataIN is DBNull)
            {
                newp_DataIN = new object[1] { "" };
            }
            else
            {
                newp_DataIN = (object[])pDataIN;  
            }
            
            try
            {
                object[] data;
                int retorno = com.Generic(newp_DataIN, out data);
                pDataOUT = data;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + this.Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        public System.DateTime BuscarFechaServidor() {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas (string pStCodProg) {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] data;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out data);
                pDataOUT = data;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] data;
                int retorno = com.EjecutarSQL((object[])pDataIN, out data, out pStError);
                pDataOUT = data;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] data;
                int retorno = com.EjecutarSQL((object[])pDataIN, out data, out pStError);
                pDataOUT = data;
                return retorno;
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }



        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }
        private void OnChannelFaulted(object sender, System.EventArgs e){}
    }
    #endregion

}


namespace KNmRdepcBD.ServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmRdepcWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKNmRdepcWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRdepcWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmRdepcWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRdepcWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmRdepcWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRdepcWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmRdepcWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRdepcWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmRdepcWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRdepcWCF/AS_GetParams", ReplyAction="http://kactus/IKNmRdepcWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRdepcWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmRdepcWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRdepcWCF/AS_Execute", ReplyAction="http://kactus/IKNmRdepcWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
       
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRdepcWCF/ProgramLogin", ReplyAction="http://kactus/IKNmRdepcWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRdepcWCF/Generic", ReplyAction="http://kactus/IKNmRdepcWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRdepcWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmRdepcWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRdepcWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmRdepcWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRdepcWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmRdepcWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRdepcWCF/GenerarRMT", ReplyAction="http://kactus/IKNmRdepcWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRdepcWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmRdepcWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRdepcWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmRdepcWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
