namespace Device.Xsi.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schema.broadsoft.com/xsi", IsNullable=false)]
    public class GroupCommon
    {
        public int startIndex { get; set; }
        public int numberOfRecords { get; set; }
        public int totalAvailableRecords { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("commonPhoneEntry")]
        public PersonalEntry[] commonPhoneEntry { get; set; }
    }
}
