namespace ValdaRia {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DelExtensionResponse {
        
        /// <remarks/>
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public ValdaRia.serverInfo serverInfo;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DelExtensionResponse", Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5", Order=0)]
        public ValdaRia.delObject DelExtensionResponse1;
        
        /// <remarks/>
        public DelExtensionResponse() {
        }
        
        /// <remarks/>
        public DelExtensionResponse(ValdaRia.serverInfo serverInfo, ValdaRia.delObject DelExtensionResponse1) {
            this.serverInfo = serverInfo;
            this.DelExtensionResponse1 = DelExtensionResponse1;
        }
    }
}
