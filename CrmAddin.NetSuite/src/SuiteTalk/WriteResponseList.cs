#pragma warning disable 1591

namespace CrmAddin.NetSuite.SuiteTalk
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:messages_2024_2.platform.webservices.netsuite.com")]
    public class WriteResponseList {
        
        private Status statusField;
        
        private WriteResponse[] writeResponseField;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:core_2024_2.platform.webservices.netsuite.com")]
        public Status status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("writeResponse")]
        public WriteResponse[] writeResponse {
            get {
                return this.writeResponseField;
            }
            set {
                this.writeResponseField = value;
            }
        }
    }
}
#pragma warning restore 1591
