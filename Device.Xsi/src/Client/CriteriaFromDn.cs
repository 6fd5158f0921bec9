namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class CriteriaFromDn {
        private CriteriaFromDnSelection fromDnCriteriaSelectionField;
        
        private bool includeAnonymousCallersField;
        
        private bool includeAnonymousCallersFieldSpecified;
        
        private bool includeUnavailableCallersField;
        
        private bool includeUnavailableCallersFieldSpecified;
        
        private string[] phoneNumberListField;

        public CriteriaFromDn() {
            this.fromDnCriteriaSelectionField = CriteriaFromDnSelection.Any;
        }
        
        [System.ComponentModel.DefaultValueAttribute(CriteriaFromDnSelection.Any)]
        public CriteriaFromDnSelection fromDnCriteriaSelection {
            get {
                return this.fromDnCriteriaSelectionField;
            }
            set {
                this.fromDnCriteriaSelectionField = value;
            }
        }
        
        public bool includeAnonymousCallers {
            get {
                return this.includeAnonymousCallersField;
            }
            set {
                this.includeAnonymousCallersField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool includeAnonymousCallersSpecified {
            get {
                return this.includeAnonymousCallersFieldSpecified;
            }
            set {
                this.includeAnonymousCallersFieldSpecified = value;
            }
        }
        
        public bool includeUnavailableCallers {
            get {
                return this.includeUnavailableCallersField;
            }
            set {
                this.includeUnavailableCallersField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool includeUnavailableCallersSpecified {
            get {
                return this.includeUnavailableCallersFieldSpecified;
            }
            set {
                this.includeUnavailableCallersFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute("phoneNumber", DataType="token", IsNullable=false)]
        public string[] phoneNumberList {
            get {
                return this.phoneNumberListField;
            }
            set {
                this.phoneNumberListField = value;
            }
        }
    }
}
