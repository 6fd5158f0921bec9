namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schema.broadsoft.com/xsi", IsNullable=false)]
    public class ExecutiveCallFiltering {
        private bool enableFilteringField;
        
        private bool enableFilteringFieldSpecified;
        
        private ExecutiveCallFilteringMode filteringModeField;
        
        private bool filteringModeFieldSpecified;
        
        private ExecutiveCallSimpleFilterType simpleFilterTypeField;
        
        private bool simpleFilterTypeFieldSpecified;
        
        private CriteriaActivation[] criteriaActivationsField;

        public bool enableFiltering {
            get {
                return this.enableFilteringField;
            }
            set {
                this.enableFilteringField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool enableFilteringSpecified {
            get {
                return this.enableFilteringFieldSpecified;
            }
            set {
                this.enableFilteringFieldSpecified = value;
            }
        }
        
        public ExecutiveCallFilteringMode filteringMode {
            get {
                return this.filteringModeField;
            }
            set {
                this.filteringModeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool filteringModeSpecified {
            get {
                return this.filteringModeFieldSpecified;
            }
            set {
                this.filteringModeFieldSpecified = value;
            }
        }
        
        public ExecutiveCallSimpleFilterType simpleFilterType {
            get {
                return this.simpleFilterTypeField;
            }
            set {
                this.simpleFilterTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool simpleFilterTypeSpecified {
            get {
                return this.simpleFilterTypeFieldSpecified;
            }
            set {
                this.simpleFilterTypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("criteriaActivation", IsNullable=false)]
        public CriteriaActivation[] criteriaActivations {
            get {
                return this.criteriaActivationsField;
            }
            set {
                this.criteriaActivationsField = value;
            }
        }
    }
}
