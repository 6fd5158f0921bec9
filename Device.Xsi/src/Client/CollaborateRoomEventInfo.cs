using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Device.Xsi.Client
{
    using System.Xml;
    using System.Xml.Schema;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schema.broadsoft.com/xsi")]
    public class CollaborateRoomEventInfo {
        
        private EmptyContent lockField;

        private string clientSessionInfoField;
        
        public EmptyContent @lock {
            get {
                return this.lockField;
            }
            set {
                this.lockField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType = "token")]
        public string clientSessionInfo {
            get {
                return this.clientSessionInfoField;
            }
            set {
                this.clientSessionInfoField = value;
            }
        }
    }
}
