using System.Xml.Serialization;

namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class CollaborateRoomParticipantLeftEvent : EventData {
        
        private string[] callIdsField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("callId", DataType="token", IsNullable=false)]
        public string[] callIds {
            get {
                return this.callIdsField;
            }
            set {
                this.callIdsField = value;
            }
        }
    }
}
