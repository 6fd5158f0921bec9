namespace WelneTo {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SubscriberInformation", Namespace="http://schemas.datacontract.org/2004/07/")]
    public class SubscriberInformation {
        
        private string licenseTypeField;
        
        private string sipPasswordField;
        
        private string subscriberIdField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string licenseType {
            get {
                return this.licenseTypeField;
            }
            set {
                this.licenseTypeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string sipPassword {
            get {
                return this.sipPasswordField;
            }
            set {
                this.sipPasswordField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string subscriberId {
            get {
                return this.subscriberIdField;
            }
            set {
                this.subscriberIdField = value;
            }
        }
    }
}
