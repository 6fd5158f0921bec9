using System.Xml.Serialization;

namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class CollaborateRoomParticipantUnmutedEvent : EventData {
        
        private CollaborateRoomParticipant[] collaborateRoomParticipantsField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("roomParticipant", IsNullable=false)]
        public CollaborateRoomParticipant[] collaborateRoomParticipants {
            get {
                return this.collaborateRoomParticipantsField;
            }
            set {
                this.collaborateRoomParticipantsField = value;
            }
        }
    }
}
