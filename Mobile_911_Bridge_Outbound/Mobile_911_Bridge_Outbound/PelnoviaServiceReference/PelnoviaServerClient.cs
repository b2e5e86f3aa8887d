#pragma warning disable 1591

namespace Mobile_911_Bridge_Outbound.PelnoviaServiceReference {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class PelnoviaServerClient : System.ServiceModel.ClientBase<Mobile_911_Bridge_Outbound.PelnoviaServiceReference.IPelnoviaServer>, System.IDisposable, Mobile_911_Bridge_Outbound.PelnoviaServiceReference.IPelnoviaServer {
        void System.IDisposable.Dispose() {
            if ((this.State != System.ServiceModel.CommunicationState.Faulted)) {
                try {
                    this.Close();
                }
                catch (System.Exception) {
                    this.Abort();
                }
            }
            else {
                this.Abort();
            }
        }
        
        public PelnoviaServerClient() {
        }
        
        public PelnoviaServerClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public PelnoviaServerClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PelnoviaServerClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PelnoviaServerClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void SendEventMessage(string address, string id, bool active, bool acked, string body) {
            base.Channel.SendEventMessage(address, id, active, acked, body);
        }
        
        public void SendErrorResponse(string address, Mobile_911_Bridge_Outbound.PelnoviaServiceReference.errorType type, string description) {
            base.Channel.SendErrorResponse(address, type, description);
        }
        
        public void SendErrorResponseWithId(string address, string id, Mobile_911_Bridge_Outbound.PelnoviaServiceReference.errorType type, string description) {
            base.Channel.SendErrorResponseWithId(address, id, type, description);
        }
        
        public void SendHealthResponse(string address, Mobile_911_Bridge_Outbound.PelnoviaServiceReference.healthResponseType type, string status) {
            base.Channel.SendHealthResponse(address, type, status);
        }
        
        public void SendReportResponse(string address, int reportNumber, int itemNumber, int itemCount, string body) {
            base.Channel.SendReportResponse(address, reportNumber, itemNumber, itemCount, body);
        }
        
        public void SendRefreshRequest() {
            base.Channel.SendRefreshRequest();
        }
    }
}

#pragma warning restore 1591
