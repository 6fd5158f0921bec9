namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schema.broadsoft.com/xsi", IsNullable=false)]
    public class Executive {
        private string assistantsField;
        
        private string filteringField;
        
        private string screeningField;
        
        private string alertingField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string assistants {
            get {
                return this.assistantsField;
            }
            set {
                this.assistantsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string filtering {
            get {
                return this.filteringField;
            }
            set {
                this.filteringField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string screening {
            get {
                return this.screeningField;
            }
            set {
                this.screeningField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string alerting {
            get {
                return this.alertingField;
            }
            set {
                this.alertingField = value;
            }
        }
    }
}
