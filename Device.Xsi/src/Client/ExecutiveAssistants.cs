namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schema.broadsoft.com/xsi", IsNullable=false)]
    public class ExecutiveAssistants {
        private bool allowOptInOutField;
        
        private ExecutiveAssistantDetails[] assignedUsersField;

        public bool allowOptInOut {
            get {
                return this.allowOptInOutField;
            }
            set {
                this.allowOptInOutField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("userDetails", IsNullable=false)]
        public ExecutiveAssistantDetails[] assignedUsers {
            get {
                return this.assignedUsersField;
            }
            set {
                this.assignedUsersField = value;
            }
        }
    }
}
