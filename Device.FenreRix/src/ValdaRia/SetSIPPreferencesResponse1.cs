namespace ValdaRia {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetSIPPreferencesResponse1 {
        
        /// <remarks/>
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public ValdaRia.serverInfo serverInfo;
        
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5", Order=0)]
        public ValdaRia.SetSIPPreferencesResponse SetSIPPreferencesResponse;
        
        /// <remarks/>
        public SetSIPPreferencesResponse1() {
        }
        
        /// <remarks/>
        public SetSIPPreferencesResponse1(ValdaRia.serverInfo serverInfo, ValdaRia.SetSIPPreferencesResponse SetSIPPreferencesResponse) {
            this.serverInfo = serverInfo;
            this.SetSIPPreferencesResponse = SetSIPPreferencesResponse;
        }
    }
}
