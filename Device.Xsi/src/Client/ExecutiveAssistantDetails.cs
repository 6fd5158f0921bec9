namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class ExecutiveAssistantDetails {
        private string userIdField;
        
        private bool optInField;
        
        private bool optInFieldSpecified;

        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string userId {
            get {
                return this.userIdField;
            }
            set {
                this.userIdField = value;
            }
        }
        
        public bool optIn {
            get {
                return this.optInField;
            }
            set {
                this.optInField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool optInSpecified {
            get {
                return this.optInFieldSpecified;
            }
            set {
                this.optInFieldSpecified = value;
            }
        }
    }
}
