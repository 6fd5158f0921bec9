using System.Xml.Serialization;

namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class CallRedirectedEvent : EventData {
        
        private Call[] callsField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("call", IsNullable=false)]
        public Call[] calls {
            get {
                return this.callsField;
            }
            set {
                this.callsField = value;
            }
        }
    }
}
