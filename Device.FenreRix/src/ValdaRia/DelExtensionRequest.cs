namespace ValdaRia {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DelExtensionRequest {
        
        /// <remarks/>
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public ValdaRia.userCredentials userCredentials;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5", Order=0)]
        [System.Xml.Serialization.XmlArrayItemAttribute("extendedNumber", Namespace="http://4psa.com/Common.xsd/5.2.5", IsNullable=false)]
        public string[] DelExtension;
        
        /// <remarks/>
        public DelExtensionRequest() {
        }
        
        /// <remarks/>
        public DelExtensionRequest(ValdaRia.userCredentials userCredentials, string[] DelExtension) {
            this.userCredentials = userCredentials;
            this.DelExtension = DelExtension;
        }
    }
}
