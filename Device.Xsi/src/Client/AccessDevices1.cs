namespace Device.Xsi.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    [System.Xml.Serialization.XmlRootAttribute("AccessDevices", Namespace="http://schema.broadsoft.com/xsi", IsNullable=false)]
    public class AccessDevices1
    {
        [System.Xml.Serialization.XmlElementAttribute("accessDevice")]
        public AccessDevice[] accessDevice { get; set; }
    }
}
