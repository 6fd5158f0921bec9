namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class ColaborateRoomParticipant {
        private string callIdField;
        
        private PartyInformation participantInfoField;
        
        private EmptyContent activeTalkerField;
        
        private EmptyContent ownerField;
        
        private EmptyContent mutedField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string callId {
            get {
                return this.callIdField;
            }
            set {
                this.callIdField = value;
            }
        }
        
        public PartyInformation participantInfo {
            get {
                return this.participantInfoField;
            }
            set {
                this.participantInfoField = value;
            }
        }
        
        public EmptyContent activeTalker {
            get {
                return this.activeTalkerField;
            }
            set {
                this.activeTalkerField = value;
            }
        }
        
        public EmptyContent owner {
            get {
                return this.ownerField;
            }
            set {
                this.ownerField = value;
            }
        }
        
        public EmptyContent muted {
            get {
                return this.mutedField;
            }
            set {
                this.mutedField = value;
            }
        }
    }
}
