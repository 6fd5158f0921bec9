using System.Xml.Serialization;

namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CollaborateRoomSubscriptionResyncEvent))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class CollaborateRoomSubscriptionEvent : EventData {
        
        private CollaborateRoom conferenceField;
        
        public CollaborateRoom conference {
            get {
                return this.conferenceField;
            }
            set {
                this.conferenceField = value;
            }
        }
    }
}
