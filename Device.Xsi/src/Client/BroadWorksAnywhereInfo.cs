namespace Device.Xsi.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    [System.Xml.Serialization.XmlRootAttribute("BroadWorksAnywhere", Namespace="http://schema.broadsoft.com/xsi", IsNullable=false)]
    public class BroadWorksAnywhereInfo
    {
        public bool alertAllLocationsForClickToDialCalls { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool alertAllLocationsForClickToDialCallsSpecified { get; set; }
        public bool alertAllLocationsForGroupPagingCalls { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool alertAllLocationsForGroupPagingCallsSpecified { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("location", IsNullable=false)]
        public BroadWorksAnywhereLocationEntry[] locations { get; set; }
    }
}
