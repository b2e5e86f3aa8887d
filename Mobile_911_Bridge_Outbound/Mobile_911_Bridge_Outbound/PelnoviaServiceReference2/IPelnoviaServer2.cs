#pragma warning disable 1591

namespace Mobile_911_Bridge_Outbound.PelnoviaServiceReference2 {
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
    public interface IPelnoviaServer2 {
        
        [System.ServiceModel.OperationContractAttribute()]
        void SendEventMessage(string address, string id, bool active, bool acked, string body, string system);
        
        [System.ServiceModel.OperationContractAttribute()]
        void SendErrorResponse(string address, Mobile_911_Bridge_Outbound.PelnoviaServiceReference2.errorType type, string description, string system);
        
        [System.ServiceModel.OperationContractAttribute()]
        void SendErrorResponseWithId(string address, string id, Mobile_911_Bridge_Outbound.PelnoviaServiceReference2.errorType type, string description, string system);
        
        [System.ServiceModel.OperationContractAttribute()]
        void SendHealthResponse(string address, Mobile_911_Bridge_Outbound.PelnoviaServiceReference2.healthResponseType type, string status, string system);
        
        [System.ServiceModel.OperationContractAttribute()]
        void SendReportResponse(string address, int reportNumber, int itemNumber, int itemCount, string body, string system);
        
        [System.ServiceModel.OperationContractAttribute()]
        void SendRequestRefresh();
        
        [System.ServiceModel.OperationContractAttribute()]
        void TestServer();
    }
}

#pragma warning restore 1591
