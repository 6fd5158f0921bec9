using System.Xml.Serialization;
using IXRIRIX.Common.Logging;

namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallUpdatedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallTransferredEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallRetrievedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallReleasingEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallReleasedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallRecordingStoppedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallRecordingResumedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallRecordingPausedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallRecordingStartedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallRecordingStartingEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallReceivedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallParkRetrievedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallPickedUpEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallOriginatingEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallOriginatedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallMonitoredEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallHeldEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallForwardedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallDetachedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallCollectingEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallSecurityClassificationUpdatedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallClientSessionInfoUpdatedEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallBargedInEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallAnsweredEvent))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public abstract class CallEvent : EventData {
        
        private Call callField;
        
        public Call call {
            get {
                return this.callField;
            }
            set {
                this.callField = value;
            }
        }
        
        [VerboseDescription]
        public string VerboseDescription()
        {
            return string.Format("callId: {0} startTime: {1}", call.callId, call.startTime);
        }
    }
}
