namespace Device.Xsi.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schema.broadsoft.com/xsi", IsNullable=false)]
    public class CallLogs
    {
        [System.Xml.Serialization.XmlArrayItemAttribute("callLogsEntry", IsNullable=false)]
        public CallLogsEntry[] placed { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("callLogsEntry", IsNullable=false)]
        public CallLogsEntry[] received { get; set; }
        [System.Xml.Serialization.XmlArrayItemAttribute("callLogsEntry", IsNullable=false)]
        public CallLogsEntry[] missed { get; set; }
    }
}
