namespace Device.Xsi.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schema.broadsoft.com/CTI")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schema.broadsoft.com/CTI", IsNullable=false)]
    public class DirectedCallPickupRequest : RequestPayload
    {
    }
}
