namespace Device.Xsi.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class SubscriptionEvent : BaseEvent
    {
        public string eventID { get; set; }
        public int sequenceNumber { get; set; }
        public string userId { get; set; }
        public string externalApplicationId { get; set; }
        public string subscriptionId { get; set; }
        public string channelId { get; set; }
        public string targetId { get; set; }
        public EventData eventData { get; set; }
    }
}
