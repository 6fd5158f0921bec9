using System.Xml.Serialization;

namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ConferenceMutedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ConferenceReleasedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ConferenceRetrievedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ConferenceStartedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ConferenceUnmutedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ConferenceUpdatedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ConferenceHeldEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ConferenceCallMutedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ConferenceCallUnMutedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ConferenceCallMadeDeafEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ConferenceCallMadeUnDeafEvent))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class ConferenceEvent : EventData {
        
        private Conference conferenceField;
        
        public Conference conference {
            get {
                return this.conferenceField;
            }
            set {
                this.conferenceField = value;
            }
        }
    }
}
