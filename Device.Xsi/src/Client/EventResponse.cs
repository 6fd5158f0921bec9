namespace Device.Xsi.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/XspXMLInterface")]
    [System.Xml.Serialization.XmlRootAttribute("eventResponse", Namespace="http://schema.broadsoft.com/XspXMLInterface", IsNullable=false)]
    public class EventResponse
    {
        public string requestId { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("payload", typeof(System.Xml.XmlElement))]
        public object Item { get; set; }
    }
}
