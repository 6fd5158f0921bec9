using System.Xml.Serialization;

namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallSubscriptionResyncEvent))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class CallSubscriptionEvent : EventData {
        
        private Call[] callsField;
        
        private Conference conferenceField;
        
        private HookStatus hookStatusField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("call", IsNullable=false)]
        public Call[] calls {
            get {
                return this.callsField;
            }
            set {
                this.callsField = value;
            }
        }
        
        public Conference conference {
            get {
                return this.conferenceField;
            }
            set {
                this.conferenceField = value;
            }
        }
        
        public HookStatus hookStatus {
            get {
                return this.hookStatusField;
            }
            set {
                this.hookStatusField = value;
            }
        }
    }
}
