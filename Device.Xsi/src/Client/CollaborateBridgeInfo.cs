namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class CollaborateBridgeInfo {
        private string bridgeIDField;
        
        private string phonenumberField;
        
        private string extensionField;
        
        private string maxParticipantsField;
        
        private AlternateNumberEntry[] alternateNumbersField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string bridgeID {
            get {
                return this.bridgeIDField;
            }
            set {
                this.bridgeIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string phonenumber {
            get {
                return this.phonenumberField;
            }
            set {
                this.phonenumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string extension {
            get {
                return this.extensionField;
            }
            set {
                this.extensionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string maxParticipants {
            get {
                return this.maxParticipantsField;
            }
            set {
                this.maxParticipantsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("numberEntry")]
        public AlternateNumberEntry[] alternateNumbers {
            get {
                return this.alternateNumbersField;
            }
            set {
                this.alternateNumbersField = value;
            }
        }
    }
}
