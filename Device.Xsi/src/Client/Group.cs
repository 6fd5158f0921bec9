namespace Device.Xsi.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schema.broadsoft.com/xsi", IsNullable=false)]
    public class Group : Enterprise
    {
        [System.Xml.Serialization.XmlArrayItemAttribute("directoryDetails", IsNullable=false)]
        public UserAdditionalEnterpriseGroupDetails[] groupDirectory { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override UserAdditionalEnterpriseGroupDetails[] Users => groupDirectory ?? new UserAdditionalEnterpriseGroupDetails[0];
    }
}
