namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class CallCenterDetails {
        private string serviceUserIdField;
        
        private bool availableField;
        
        private bool availableFieldSpecified;
        
        private string phoneNumberField;
        
        private string extensionField;
        
        private string nameField;
        
        private string typeField;
        
        private string priorityField;
        
        private bool isLogOffAllowedField;
        
        private bool isLogOffAllowedFieldSpecified;
        
        private int skillLevelField;
        
        private bool skillLevelFieldSpecified;

        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string serviceUserId {
            get {
                return this.serviceUserIdField;
            }
            set {
                this.serviceUserIdField = value;
            }
        }
        
        public bool available {
            get {
                return this.availableField;
            }
            set {
                this.availableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool availableSpecified {
            get {
                return this.availableFieldSpecified;
            }
            set {
                this.availableFieldSpecified = value;
            }
        }
        
        public string phoneNumber {
            get {
                return this.phoneNumberField;
            }
            set {
                this.phoneNumberField = value;
            }
        }
        
        public string extension {
            get {
                return this.extensionField;
            }
            set {
                this.extensionField = value;
            }
        }
        
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        public string priority {
            get {
                return this.priorityField;
            }
            set {
                this.priorityField = value;
            }
        }
        
        public bool isLogOffAllowed {
            get {
                return this.isLogOffAllowedField;
            }
            set {
                this.isLogOffAllowedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isLogOffAllowedSpecified {
            get {
                return this.isLogOffAllowedFieldSpecified;
            }
            set {
                this.isLogOffAllowedFieldSpecified = value;
            }
        }
        
        public int skillLevel {
            get {
                return this.skillLevelField;
            }
            set {
                this.skillLevelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool skillLevelSpecified {
            get {
                return this.skillLevelFieldSpecified;
            }
            set {
                this.skillLevelFieldSpecified = value;
            }
        }
    }
}
