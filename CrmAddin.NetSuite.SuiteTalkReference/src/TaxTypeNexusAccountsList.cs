using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;
using System.CodeDom.Compiler;

namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    [GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "urn:accounting_2020_1.lists.webservices.netsuite.com")]
    public class TaxTypeNexusAccountsList {
        
        private TaxTypeNexusAccounts[] taxTypeNexusAccountsField;

        private bool replaceAllField;

        public TaxTypeNexusAccountsList() {
            this.replaceAllField = true;
        }
        
        [XmlElementAttribute("taxTypeNexusAccounts")]
        public TaxTypeNexusAccounts[] taxTypeNexusAccounts {
            get {
                return this.taxTypeNexusAccountsField;
            }
            set {
                this.taxTypeNexusAccountsField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        [DefaultValueAttribute(true)]
        public bool replaceAll {
            get {
                return this.replaceAllField;
            }
            set {
                this.replaceAllField = value;
            }
        }
    }
}
