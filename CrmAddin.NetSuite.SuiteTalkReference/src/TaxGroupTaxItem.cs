using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.CodeDom.Compiler;

namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    [GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "urn:accounting_2020_1.lists.webservices.netsuite.com")]
    public class TaxGroupTaxItem {
        
        private RecordRef taxNameField;

        private double rateField;

        private bool rateFieldSpecified;

        private double basisField;

        private bool basisFieldSpecified;

        private string taxTypeField;
        
        [XmlElementAttribute()]
        public RecordRef taxName {
            get {
                return this.taxNameField;
            }
            set {
                this.taxNameField = value;
            }
        }
        
        [XmlElementAttribute()]
        public double rate {
            get {
                return this.rateField;
            }
            set {
                this.rateField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool rateSpecified {
            get {
                return this.rateFieldSpecified;
            }
            set {
                this.rateFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute()]
        public double basis {
            get {
                return this.basisField;
            }
            set {
                this.basisField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool basisSpecified {
            get {
                return this.basisFieldSpecified;
            }
            set {
                this.basisFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute()]
        public string taxType {
            get {
                return this.taxTypeField;
            }
            set {
                this.taxTypeField = value;
            }
        }
    }
}
