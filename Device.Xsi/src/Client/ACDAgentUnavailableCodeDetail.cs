namespace Device.Xsi.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class ACDAgentUnavailableCodeDetail
    {
        public bool active { get; set; }
        public string code { get; set; }
        public string description { get; set; }
    }
}
