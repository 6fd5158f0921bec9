namespace Device.Xsi.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schema.broadsoft.com/xsi", IsNullable=false)]
    public class BroadWorksAnywhereLocation
    {
        public string phoneNumber { get; set; }
        public string description { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool descriptionSpecified { get; set; }
        public bool active { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool activeSpecified { get; set; }
        public bool useDiversionInhibitor { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool useDiversionInhibitorSpecified { get; set; }
        public bool answerConfirmationRequired { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool answerConfirmationRequiredSpecified { get; set; }
        public bool broadworksCallControl { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool broadworksCallControlSpecified { get; set; }
    }
}
