using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.CodeDom.Compiler;

namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    [GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "urn:accounting_2020_1.lists.webservices.netsuite.com")]
    public class TaxType : Record {
        
        private string nameField;

        private string descriptionField;

        private bool doesNotAddToTotalField;

        private bool doesNotAddToTotalFieldSpecified;

        private bool postToItemCostField;

        private bool postToItemCostFieldSpecified;

        private bool taxInNetAmountField;

        private bool taxInNetAmountFieldSpecified;

        private bool reverseChargeField;

        private bool reverseChargeFieldSpecified;

        private bool isInactiveField;

        private bool isInactiveFieldSpecified;

        private TaxTypeNexusAccountsList nexusAccountsListField;

        private TaxTypeNexusesTaxList nexusesTaxListField;

        private Country countryField;

        private bool countryFieldSpecified;

        private string internalIdField;

        private string externalIdField;
        
        [XmlElementAttribute()]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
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
        public bool doesNotAddToTotal {
            get {
                return this.doesNotAddToTotalField;
            }
            set {
                this.doesNotAddToTotalField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool doesNotAddToTotalSpecified {
            get {
                return this.doesNotAddToTotalFieldSpecified;
            }
            set {
                this.doesNotAddToTotalFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute()]
        public bool postToItemCost {
            get {
                return this.postToItemCostField;
            }
            set {
                this.postToItemCostField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool postToItemCostSpecified {
            get {
                return this.postToItemCostFieldSpecified;
            }
            set {
                this.postToItemCostFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute()]
        public bool taxInNetAmount {
            get {
                return this.taxInNetAmountField;
            }
            set {
                this.taxInNetAmountField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool taxInNetAmountSpecified {
            get {
                return this.taxInNetAmountFieldSpecified;
            }
            set {
                this.taxInNetAmountFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute()]
        public bool reverseCharge {
            get {
                return this.reverseChargeField;
            }
            set {
                this.reverseChargeField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool reverseChargeSpecified {
            get {
                return this.reverseChargeFieldSpecified;
            }
            set {
                this.reverseChargeFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute()]
        public bool isInactive {
            get {
                return this.isInactiveField;
            }
            set {
                this.isInactiveField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool isInactiveSpecified {
            get {
                return this.isInactiveFieldSpecified;
            }
            set {
                this.isInactiveFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute()]
        public TaxTypeNexusAccountsList nexusAccountsList {
            get {
                return this.nexusAccountsListField;
            }
            set {
                this.nexusAccountsListField = value;
            }
        }
        
        [XmlElementAttribute()]
        public TaxTypeNexusesTaxList nexusesTaxList {
            get {
                return this.nexusesTaxListField;
            }
            set {
                this.nexusesTaxListField = value;
            }
        }
        
        [XmlElementAttribute()]
        public Country country {
            get {
                return this.countryField;
            }
            set {
                this.countryField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool countrySpecified {
            get {
                return this.countryFieldSpecified;
            }
            set {
                this.countryFieldSpecified = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public string internalId {
            get {
                return this.internalIdField;
            }
            set {
                this.internalIdField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public string externalId {
            get {
                return this.externalIdField;
            }
            set {
                this.externalIdField = value;
            }
        }
    }
}
