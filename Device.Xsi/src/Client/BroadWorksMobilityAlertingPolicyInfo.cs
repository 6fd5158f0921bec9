namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class BroadWorksMobilityAlertingPolicyInfo {
        private BroadWorksMobilityPhoneToRingSelection devicesToRingField;
        
        private bool devicesToRingFieldSpecified;
        
        private bool includeSharedCallAppearanceField;
        
        private bool includeSharedCallAppearanceFieldSpecified;
        
        private bool includeBroadWorksAnywhereField;
        
        private bool includeBroadWorksAnywhereFieldSpecified;
        
        private bool includeExecutiveAssistantField;
        
        private bool includeExecutiveAssistantFieldSpecified;
        
        private string[] mobileNumbersAlertListField;

        public BroadWorksMobilityPhoneToRingSelection devicesToRing {
            get {
                return this.devicesToRingField;
            }
            set {
                this.devicesToRingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool devicesToRingSpecified {
            get {
                return this.devicesToRingFieldSpecified;
            }
            set {
                this.devicesToRingFieldSpecified = value;
            }
        }
        
        public bool includeSharedCallAppearance {
            get {
                return this.includeSharedCallAppearanceField;
            }
            set {
                this.includeSharedCallAppearanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool includeSharedCallAppearanceSpecified {
            get {
                return this.includeSharedCallAppearanceFieldSpecified;
            }
            set {
                this.includeSharedCallAppearanceFieldSpecified = value;
            }
        }
        
        public bool includeBroadWorksAnywhere {
            get {
                return this.includeBroadWorksAnywhereField;
            }
            set {
                this.includeBroadWorksAnywhereField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool includeBroadWorksAnywhereSpecified {
            get {
                return this.includeBroadWorksAnywhereFieldSpecified;
            }
            set {
                this.includeBroadWorksAnywhereFieldSpecified = value;
            }
        }
        
        public bool includeExecutiveAssistant {
            get {
                return this.includeExecutiveAssistantField;
            }
            set {
                this.includeExecutiveAssistantField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool includeExecutiveAssistantSpecified {
            get {
                return this.includeExecutiveAssistantFieldSpecified;
            }
            set {
                this.includeExecutiveAssistantFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute("mobileNumber", DataType="token", IsNullable=false)]
        public string[] mobileNumbersAlertList {
            get {
                return this.mobileNumbersAlertListField;
            }
            set {
                this.mobileNumbersAlertListField = value;
            }
        }
    }
}
