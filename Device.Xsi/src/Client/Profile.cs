namespace Device.Xsi.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schema.broadsoft.com/xsi", IsNullable=false)]
    public class Profile
    {
        public ProfileDetails details { get; set; }
        public AdditionalDetails additionalDetails { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsEnterprise => details?.serviceProvider?.isEnterprise == true;
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public IXRIRIX.Common.DirectoryMode DirectoryMode => IsEnterprise ? IXRIRIX.Common.DirectoryMode.Enterprise : IXRIRIX.Common.DirectoryMode.Group;
    }
}
