namespace ValdaRia {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetSIPPreferencesRequest {
        
        /// <remarks/>
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public ValdaRia.userCredentials userCredentials;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5", Order=0)]
        public ValdaRia.SIPPreferencesInfo SetSIPPreferences;
        
        /// <remarks/>
        public SetSIPPreferencesRequest() {
        }
        
        /// <remarks/>
        public SetSIPPreferencesRequest(ValdaRia.userCredentials userCredentials, ValdaRia.SIPPreferencesInfo SetSIPPreferences) {
            this.userCredentials = userCredentials;
            this.SetSIPPreferences = SetSIPPreferences;
        }
    }
}
