namespace Device.Xsi.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class AdditionalDetails
    {
        public string mobile { get; set; }
        public string yahooId { get; set; }
        public string department { get; set; }
        public string impId { get; set; }
        public string location { get; set; }
        public string title { get; set; }
        public string emailAddress { get; set; }
    }
}
