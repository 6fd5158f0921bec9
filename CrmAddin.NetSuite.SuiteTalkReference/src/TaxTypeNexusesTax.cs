using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.CodeDom.Compiler;

namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    [GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "urn:accounting_2020_1.lists.webservices.netsuite.com")]
    public class TaxTypeNexusesTax {
        
        private RecordRef nexusField;

        private string descriptionField;

        private RecordRef saleTaxAcctField;

        private RecordRef purchTaxAcctField;
        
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
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        [XmlElementAttribute()]
        public RecordRef saleTaxAcct {
            get {
                return this.saleTaxAcctField;
            }
            set {
                this.saleTaxAcctField = value;
            }
        }
        
        [XmlElementAttribute()]
        public RecordRef purchTaxAcct {
            get {
                return this.purchTaxAcctField;
            }
            set {
                this.purchTaxAcctField = value;
            }
        }
    }
}
