using System.Xml.Serialization;

namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class RoutePointCallForwardedTreatmentCompletedEvent : EventData {
        
        private string callIdField;
        
        private string extTrackingIdField;
        
        private string routePointNameField;
        
        private Address routePointNumberField;
        
        private PartyInformation remotePartyField;
        
        private Redirect redirectField;
        
        private TreatmentCompletionReason reasonField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string callId {
            get {
                return this.callIdField;
            }
            set {
                this.callIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string extTrackingId {
            get {
                return this.extTrackingIdField;
            }
            set {
                this.extTrackingIdField = value;
            }
        }
        
        public string routePointName {
            get {
                return this.routePointNameField;
            }
            set {
                this.routePointNameField = value;
            }
        }
        
        public Address routePointNumber {
            get {
                return this.routePointNumberField;
            }
            set {
                this.routePointNumberField = value;
            }
        }
        
        public PartyInformation remoteParty {
            get {
                return this.remotePartyField;
            }
            set {
                this.remotePartyField = value;
            }
        }
        
        public Redirect redirect {
            get {
                return this.redirectField;
            }
            set {
                this.redirectField = value;
            }
        }
        
        public TreatmentCompletionReason reason {
            get {
                return this.reasonField;
            }
            set {
                this.reasonField = value;
            }
        }
    }
}
