namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class AlternateNumberEntry {
        private int alternateNumberIdField;
        
        private string phoneNumberField;
        
        private string extensionField;
        
        private System.Nullable<AlternateNumbersRingPatternEnum> ringPatternField;
        
        private string descriptionField;

        public AlternateNumberEntry() {
            this.ringPatternField = AlternateNumbersRingPatternEnum.Normal;
        }
        
        public int alternateNumberId {
            get {
                return this.alternateNumberIdField;
            }
            set {
                this.alternateNumberIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="token", IsNullable=true)]
        public string phoneNumber {
            get {
                return this.phoneNumberField;
            }
            set {
                this.phoneNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="token", IsNullable=true)]
        public string extension {
            get {
                return this.extensionField;
            }
            set {
                this.extensionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        [System.ComponentModel.DefaultValueAttribute(AlternateNumbersRingPatternEnum.Normal)]
        public System.Nullable<AlternateNumbersRingPatternEnum> ringPattern {
            get {
                return this.ringPatternField;
            }
            set {
                this.ringPatternField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
    }
}
