namespace Device.Xsi.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schema.broadsoft.com/xsi", IsNullable=false)]
    public class CallCenter
    {
        public AgentState agentACDState { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool agentACDStateSpecified { get; set; }
        public string agentUnavailableCode { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("callCenter", IsNullable=false)]
        public CallCenterDetails[] callCenters { get; set; }
        public OutgoingCallDNIS outgoingCallDNIS { get; set; }
    }
}
