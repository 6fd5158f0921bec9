namespace Device.Xsi.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/XspXMLInterface")]
    [System.Xml.Serialization.XmlRootAttribute("response", Namespace="http://schema.broadsoft.com/XspXMLInterface", IsNullable=false)]
    public class Response
    {
        public string requestId { get; set; }
        public int statusCode { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("payload", typeof(System.Xml.XmlElement))]
        public object Item { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Succeded => statusCode >= 200 && statusCode < 300;
    }
}
