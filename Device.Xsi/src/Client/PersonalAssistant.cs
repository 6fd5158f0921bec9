namespace Device.Xsi.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schema.broadsoft.com/xsi", IsNullable=false)]
    public class PersonalAssistant
    {
        public PersonalAssistantPresence presence { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool presenceSpecified { get; set; }
        public bool enableExpirationTime { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool enableExpirationTimeSpecified { get; set; }
        public System.DateTime? expirationTime { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool expirationTimeSpecified { get; set; }
        public bool enableTransferToAttendant { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool enableTransferToAttendantSpecified { get; set; }
        public string attendantNumber { get; set; }
        public bool ringSplash { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ringSplashSpecified { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("callToNumber", IsNullable=false)]
        public CallToNumber[] callToNumberList { get; set; }
    }
}
