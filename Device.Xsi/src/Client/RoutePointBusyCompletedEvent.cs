using System.Xml.Serialization;

namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class RoutePointBusyCompletedEvent : RoutePointEvent {
        
        private PlayCollectResult playCollectResultField;
        
        public PlayCollectResult playCollectResult {
            get {
                return this.playCollectResultField;
            }
            set {
                this.playCollectResultField = value;
            }
        }
    }
}
