using System.Xml.Serialization;

namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class RoutePointCallOverflowedTreatmentCompletedEvent : RoutePointEvent {
        
        private OverflowReason overFlowReasonField;
        
        private bool overFlowReasonFieldSpecified;
        
        private Redirect redirectField;
        
        private TreatmentCompletionReason reasonField;
        
        public OverflowReason overFlowReason {
            get {
                return this.overFlowReasonField;
            }
            set {
                this.overFlowReasonField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool overFlowReasonSpecified {
            get {
                return this.overFlowReasonFieldSpecified;
            }
            set {
                this.overFlowReasonFieldSpecified = value;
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
