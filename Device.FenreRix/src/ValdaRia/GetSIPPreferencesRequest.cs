namespace ValdaRia {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSIPPreferencesRequest {
        
        /// <remarks/>
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public ValdaRia.userCredentials userCredentials;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5", Order=0)]
        public ValdaRia.GetSIPPreferences GetSIPPreferences;
        
        /// <remarks/>
        public GetSIPPreferencesRequest() {
        }
        
        /// <remarks/>
        public GetSIPPreferencesRequest(ValdaRia.userCredentials userCredentials, ValdaRia.GetSIPPreferences GetSIPPreferences) {
            this.userCredentials = userCredentials;
            this.GetSIPPreferences = GetSIPPreferences;
        }
    }
}
