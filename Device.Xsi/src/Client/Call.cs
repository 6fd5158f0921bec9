namespace Device.Xsi.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class Call
    {
        public string callId { get; set; }
        public string extTrackingId { get; set; }
        public string personality { get; set; }
        public string state { get; set; }
        public PartyInformation remoteParty { get; set; }
        public object allowAnswer { get; set; }
        public long startTime { get; set; }
    }
}
