namespace WelneTo {
    
    // The Sellelio client-authentication SOAP service (BasicHttpBinding), as svcutil writes its proxy: only the operation
    // SellelioProvider calls, processRequest (user name and password in, the subscriber's SIP account out).
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="WelneTo.IClientAuthentication")]
    public interface IClientAuthentication {
        
        // The Begin/End pair, which Mono's WCF client also carries (it has no Task-returning operations).
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IClientAuthentication/processRequest", ReplyAction="http://tempuri.org/IClientAuthentication/processRequestResponse")]
        System.IAsyncResult BeginprocessRequest(string username, string password, System.AsyncCallback callback, object asyncState);
        
        WelneTo.SubscriberInformation EndprocessRequest(System.IAsyncResult result);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    public interface IClientAuthenticationChannel : WelneTo.IClientAuthentication, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    public partial class ClientAuthenticationClient : System.ServiceModel.ClientBase<WelneTo.IClientAuthentication> {
        
        public ClientAuthenticationClient() : 
                base(ClientAuthenticationClient.GetDefaultBinding(), ClientAuthenticationClient.GetDefaultEndpointAddress()) {
        }
        
        public System.Threading.Tasks.Task<WelneTo.SubscriberInformation> processRequestAsync(string username, string password) {
            return System.Threading.Tasks.Task.Factory.FromAsync(base.Channel.BeginprocessRequest, new System.Func<System.IAsyncResult, WelneTo.SubscriberInformation>(base.Channel.EndprocessRequest), username, password, null);
        }
        
        public virtual System.Threading.Tasks.Task CloseAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginClose(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndClose));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding(System.ServiceModel.BasicHttpSecurityMode.Transport);
            result.MaxBufferSize = int.MaxValue;
            result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
            result.MaxReceivedMessageSize = int.MaxValue;
            result.AllowCookies = true;
            return result;
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return new System.ServiceModel.EndpointAddress("https://auth.sellelio.example/ClientAuthentication.svc");
        }
    }
}
