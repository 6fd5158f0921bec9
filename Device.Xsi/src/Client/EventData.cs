namespace Device.Xsi.Client
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CollaborateRoomParticipantLeftEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RoutePointEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallSubscriptionEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CollaborateRoomSubscriptionEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RoutePointCallForwardedTreatmentCompletedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ConferenceEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RoutePointCallForwardedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CollaborateRoomParticipantJoinedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CollaborateRoomParticipantUnmutedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VoiceMailMessageSummaryEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HookStatusEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CollaborateRoomParticipantMutedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CollaborateRoomParticipantUpdatedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CollaborateRoomClientSessionInfoUpdatedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CollaborateRoomUnlockedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallRedirectedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CollaborateRoomLockedEvent))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public abstract class EventData
    {
    }
}
