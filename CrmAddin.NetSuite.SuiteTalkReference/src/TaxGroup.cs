using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.CodeDom.Compiler;

namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    [GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "urn:accounting_2020_1.lists.webservices.netsuite.com")]
    public class TaxGroup : Record {
        
        private string itemIdField;

        private string descriptionField;

        private string stateField;

        private RecordRef[] subsidiaryListField;

        private RecordRef taxitem1Field;

        private string unitprice1Field;

        private RecordRef taxitem2Field;

        private string unitprice2Field;

        private bool piggybackField;

        private bool piggybackFieldSpecified;

        private bool isInactiveField;

        private bool isInactiveFieldSpecified;

        private double rateField;

        private bool rateFieldSpecified;

        private RecordRef taxTypeField;

        private bool includeChildrenField;

        private bool includeChildrenFieldSpecified;

        private string countyField;

        private string cityField;

        private string zipField;

        private RecordRef nexusCountryField;

        private bool isDefaultField;

        private bool isDefaultFieldSpecified;

        private TaxGroupTaxItemList taxItemListField;

        private string internalIdField;

        private string externalIdField;
        
        [XmlElementAttribute()]
        public string itemId {
            get {
                return this.itemIdField;
            }
            set {
                this.itemIdField = value;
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
        public string state {
            get {
                return this.stateField;
            }
            set {
                this.stateField = value;
            }
        }
        
        [XmlArrayAttribute()]
        [XmlArrayItemAttribute("recordRef", Namespace = "urn:core_2020_1.platform.webservices.netsuite.com", IsNullable = false)]
        public RecordRef[] subsidiaryList {
            get {
                return this.subsidiaryListField;
            }
            set {
                this.subsidiaryListField = value;
            }
        }
        
        [XmlElementAttribute()]
        public RecordRef taxitem1 {
            get {
                return this.taxitem1Field;
            }
            set {
                this.taxitem1Field = value;
            }
        }
        
        [XmlElementAttribute()]
        public string unitprice1 {
            get {
                return this.unitprice1Field;
            }
            set {
                this.unitprice1Field = value;
            }
        }
        
        [XmlElementAttribute()]
        public RecordRef taxitem2 {
            get {
                return this.taxitem2Field;
            }
            set {
                this.taxitem2Field = value;
            }
        }
        
        [XmlElementAttribute()]
        public string unitprice2 {
            get {
                return this.unitprice2Field;
            }
            set {
                this.unitprice2Field = value;
            }
        }
        
        [XmlElementAttribute()]
        public bool piggyback {
            get {
                return this.piggybackField;
            }
            set {
                this.piggybackField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool piggybackSpecified {
            get {
                return this.piggybackFieldSpecified;
            }
            set {
                this.piggybackFieldSpecified = value;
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
        public RecordRef taxType {
            get {
                return this.taxTypeField;
            }
            set {
                this.taxTypeField = value;
            }
        }
        
        [XmlElementAttribute()]
        public bool includeChildren {
            get {
                return this.includeChildrenField;
            }
            set {
                this.includeChildrenField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool includeChildrenSpecified {
            get {
                return this.includeChildrenFieldSpecified;
            }
            set {
                this.includeChildrenFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute()]
        public string county {
            get {
                return this.countyField;
            }
            set {
                this.countyField = value;
            }
        }
        
        [XmlElementAttribute()]
        public string city {
            get {
                return this.cityField;
            }
            set {
                this.cityField = value;
            }
        }
        
        [XmlElementAttribute()]
        public string zip {
            get {
                return this.zipField;
            }
            set {
                this.zipField = value;
            }
        }
        
        [XmlElementAttribute()]
        public RecordRef nexusCountry {
            get {
                return this.nexusCountryField;
            }
            set {
                this.nexusCountryField = value;
            }
        }
        
        [XmlElementAttribute()]
        public bool isDefault {
            get {
                return this.isDefaultField;
            }
            set {
                this.isDefaultField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool isDefaultSpecified {
            get {
                return this.isDefaultFieldSpecified;
            }
            set {
                this.isDefaultFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute()]
        public TaxGroupTaxItemList taxItemList {
            get {
                return this.taxItemListField;
            }
            set {
                this.taxItemListField = value;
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
