using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.CodeDom.Compiler;

namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    [GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "urn:accounting_2020_1.lists.webservices.netsuite.com")]
    public class TaxTypeNexusAccounts {
        
        private RecordRef nexusField;

        private RecordRef payablesAccountField;

        private RecordRef receivablesAccountField;
        
        [XmlElementAttribute()]
        public RecordRef nexus {
            get {
                return this.nexusField;
            }
            set {
                this.nexusField = value;
            }
        }
        
        [XmlElementAttribute()]
        public RecordRef payablesAccount {
            get {
                return this.payablesAccountField;
            }
            set {
                this.payablesAccountField = value;
            }
        }
        
        [XmlElementAttribute()]
        public RecordRef receivablesAccount {
            get {
                return this.receivablesAccountField;
            }
            set {
                this.receivablesAccountField = value;
            }
        }
    }
}
