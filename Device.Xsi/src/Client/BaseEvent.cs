namespace Device.Xsi.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SubscriptionEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ChannelTerminatedEvent))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    [System.Xml.Serialization.XmlRootAttribute("Event", Namespace="http://schema.broadsoft.com/xsi", IsNullable=false)]
    public class BaseEvent
    {
    }
}
