using System.Xml.Serialization;

namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class RoutePointCallFailedEvent : RoutePointEvent {
        
        private RoutePointCallFailureReason failureReasonField;
        
        private Redirect redirectField;
        
        public RoutePointCallFailureReason failureReason {
            get {
                return this.failureReasonField;
            }
            set {
                this.failureReasonField = value;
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
    }
}
