namespace Device.Xsi.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    [System.Xml.Serialization.XmlRootAttribute("EventResponse", Namespace="http://schema.broadsoft.com/xsi", IsNullable=false)]
    public class EventResponse1
    {
        public string eventID { get; set; }
        public int statusCode { get; set; }
        public string reason { get; set; }
    }
}
