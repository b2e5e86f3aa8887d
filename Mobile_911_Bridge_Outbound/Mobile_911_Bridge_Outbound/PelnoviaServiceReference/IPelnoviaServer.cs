#pragma warning disable 1591

namespace Mobile_911_Bridge_Outbound.PelnoviaServiceReference {
    public enum errorType {
        Error,
        Informational,
        Standby,
    }
    
    public enum healthResponseType {
        Error,
        OK,
        Standby,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute()]
    public interface IPelnoviaServer {
        
        [System.ServiceModel.OperationContractAttribute()]
        void SendEventMessage(string address, string id, bool active, bool acked, string body);
        
        [System.ServiceModel.OperationContractAttribute()]
        void SendErrorResponse(string address, Mobile_911_Bridge_Outbound.PelnoviaServiceReference.errorType type, string description);
        
        [System.ServiceModel.OperationContractAttribute()]
        void SendErrorResponseWithId(string address, string id, Mobile_911_Bridge_Outbound.PelnoviaServiceReference.errorType type, string description);
        
        [System.ServiceModel.OperationContractAttribute()]
        void SendHealthResponse(string address, Mobile_911_Bridge_Outbound.PelnoviaServiceReference.healthResponseType type, string status);
        
        [System.ServiceModel.OperationContractAttribute()]
        void SendReportResponse(string address, int reportNumber, int itemNumber, int itemCount, string body);
        
        [System.ServiceModel.OperationContractAttribute()]
        void SendRefreshRequest();
    }
}

#pragma warning restore 1591
