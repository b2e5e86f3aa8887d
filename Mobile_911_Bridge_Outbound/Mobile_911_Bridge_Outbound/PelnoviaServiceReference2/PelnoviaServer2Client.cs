#pragma warning disable 1591

namespace Mobile_911_Bridge_Outbound.PelnoviaServiceReference2 {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class PelnoviaServer2Client : System.ServiceModel.ClientBase<Mobile_911_Bridge_Outbound.PelnoviaServiceReference2.IPelnoviaServer2>, System.IDisposable, Mobile_911_Bridge_Outbound.PelnoviaServiceReference2.IPelnoviaServer2 {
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
        
        public PelnoviaServer2Client() {
        }
        
        public PelnoviaServer2Client(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public PelnoviaServer2Client(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PelnoviaServer2Client(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PelnoviaServer2Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void SendEventMessage(string address, string id, bool active, bool acked, string body, string system) {
            base.Channel.SendEventMessage(address, id, active, acked, body, system);
        }
        
        public void SendErrorResponse(string address, Mobile_911_Bridge_Outbound.PelnoviaServiceReference2.errorType type, string description, string system) {
            base.Channel.SendErrorResponse(address, type, description, system);
        }
        
        public void SendErrorResponseWithId(string address, string id, Mobile_911_Bridge_Outbound.PelnoviaServiceReference2.errorType type, string description, string system) {
            base.Channel.SendErrorResponseWithId(address, id, type, description, system);
        }
        
        public void SendHealthResponse(string address, Mobile_911_Bridge_Outbound.PelnoviaServiceReference2.healthResponseType type, string status, string system) {
            base.Channel.SendHealthResponse(address, type, status, system);
        }
        
        public void SendReportResponse(string address, int reportNumber, int itemNumber, int itemCount, string body, string system) {
            base.Channel.SendReportResponse(address, reportNumber, itemNumber, itemCount, body, system);
        }
        
        public void SendRequestRefresh() {
            base.Channel.SendRequestRefresh();
        }
        
        public void TestServer() {
            base.Channel.TestServer();
        }
    }
}

#pragma warning restore 1591
