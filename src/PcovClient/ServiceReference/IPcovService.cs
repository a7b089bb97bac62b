namespace PcovClient.ServiceReference {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmPcovnWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IPcovService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcovnWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmPcovnWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="AS_ApplyUpdatesResult")]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcovnWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmPcovnWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="AS_GetRecordsResult")]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, [System.ServiceModel.MessageParameterAttribute(Name="Params")] ref object[] Params, [System.ServiceModel.MessageParameterAttribute(Name="OwnerData")] ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcovnWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmPcovnWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="AS_DataRequestResult")]
        object AS_DataRequest(string ProviderName, [System.ServiceModel.MessageParameterAttribute(Name="Data")] object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcovnWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmPcovnWCF/AS_GetProviderNamesResponse")]
        [return: System.ServiceModel.MessageParameterAttribute(Name="AS_GetProviderNamesResult")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcovnWCF/AS_GetParams", ReplyAction="http://kactus/IKNmPcovnWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="AS_GetParamsResult")]
        object AS_GetParams(string ProviderName, [System.ServiceModel.MessageParameterAttribute(Name="OwnerData")] ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcovnWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmPcovnWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="AS_RowRequestResult")]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, [System.ServiceModel.MessageParameterAttribute(Name="OwnerData")] ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcovnWCF/AS_Execute", ReplyAction="http://kactus/IKNmPcovnWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, [System.ServiceModel.MessageParameterAttribute(Name="OwnerData")] ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcovnWCF/ProgramLogin", ReplyAction="http://kactus/IKNmPcovnWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcovnWCF/Generic", ReplyAction="http://kactus/IKNmPcovnWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcovnWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmPcovnWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcovnWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmPcovnWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcovnWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmPcovnWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcovnWCF/GenerarRMT", ReplyAction="http://kactus/IKNmPcovnWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcovnWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmPcovnWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPcovnWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmPcovnWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
