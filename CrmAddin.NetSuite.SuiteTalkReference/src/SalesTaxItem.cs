using System;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.CodeDom.Compiler;

namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    [GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "urn:accounting_2020_1.lists.webservices.netsuite.com")]
    public class SalesTaxItem : Record {
        
        private string itemIdField;

        private string displayNameField;

        private string descriptionField;

        private string rateField;

        private RecordRef taxTypeField;

        private RecordRef taxAgencyField;

        private RecordRef purchaseAccountField;

        private RecordRef saleAccountField;

        private bool isInactiveField;

        private bool isInactiveFieldSpecified;

        private System.DateTime effectiveFromField;

        private bool effectiveFromFieldSpecified;

        private System.DateTime validUntilField;

        private bool validUntilFieldSpecified;

        private RecordRef[] subsidiaryListField;

        private bool includeChildrenField;

        private bool includeChildrenFieldSpecified;

        private bool eccodeField;

        private bool eccodeFieldSpecified;

        private bool reverseChargeField;

        private bool reverseChargeFieldSpecified;

        private RecordRef parentField;

        private bool serviceField;

        private bool serviceFieldSpecified;

        private bool exemptField;

        private bool exemptFieldSpecified;

        private bool isDefaultField;

        private bool isDefaultFieldSpecified;

        private bool excludeFromTaxReportsField;

        private bool excludeFromTaxReportsFieldSpecified;

        private SalesTaxItemAvailable availableField;

        private bool availableFieldSpecified;

        private bool exportField;

        private bool exportFieldSpecified;

        private RecordRef taxAccountField;

        private string countyField;

        private string cityField;

        private string stateField;

        private string zipField;

        private RecordRef nexusCountryField;

        private string nameField;

        private CustomFieldRef[] customFieldListField;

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
        public string displayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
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
        public string rate {
            get {
                return this.rateField;
            }
            set {
                this.rateField = value;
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
        public RecordRef taxAgency {
            get {
                return this.taxAgencyField;
            }
            set {
                this.taxAgencyField = value;
            }
        }
        
        [XmlElementAttribute()]
        public RecordRef purchaseAccount {
            get {
                return this.purchaseAccountField;
            }
            set {
                this.purchaseAccountField = value;
            }
        }
        
        [XmlElementAttribute()]
        public RecordRef saleAccount {
            get {
                return this.saleAccountField;
            }
            set {
                this.saleAccountField = value;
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
        public System.DateTime effectiveFrom {
            get {
                return this.effectiveFromField;
            }
            set {
                this.effectiveFromField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool effectiveFromSpecified {
            get {
                return this.effectiveFromFieldSpecified;
            }
            set {
                this.effectiveFromFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute()]
        public System.DateTime validUntil {
            get {
                return this.validUntilField;
            }
            set {
                this.validUntilField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool validUntilSpecified {
            get {
                return this.validUntilFieldSpecified;
            }
            set {
                this.validUntilFieldSpecified = value;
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
        public bool eccode {
            get {
                return this.eccodeField;
            }
            set {
                this.eccodeField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool eccodeSpecified {
            get {
                return this.eccodeFieldSpecified;
            }
            set {
                this.eccodeFieldSpecified = value;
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
        public RecordRef parent {
            get {
                return this.parentField;
            }
            set {
                this.parentField = value;
            }
        }
        
        [XmlElementAttribute()]
        public bool service {
            get {
                return this.serviceField;
            }
            set {
                this.serviceField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool serviceSpecified {
            get {
                return this.serviceFieldSpecified;
            }
            set {
                this.serviceFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute()]
        public bool exempt {
            get {
                return this.exemptField;
            }
            set {
                this.exemptField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool exemptSpecified {
            get {
                return this.exemptFieldSpecified;
            }
            set {
                this.exemptFieldSpecified = value;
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
        public bool excludeFromTaxReports {
            get {
                return this.excludeFromTaxReportsField;
            }
            set {
                this.excludeFromTaxReportsField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool excludeFromTaxReportsSpecified {
            get {
                return this.excludeFromTaxReportsFieldSpecified;
            }
            set {
                this.excludeFromTaxReportsFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute()]
        public SalesTaxItemAvailable available {
            get {
                return this.availableField;
            }
            set {
                this.availableField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool availableSpecified {
            get {
                return this.availableFieldSpecified;
            }
            set {
                this.availableFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute()]
        public bool export {
            get {
                return this.exportField;
            }
            set {
                this.exportField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool exportSpecified {
            get {
                return this.exportFieldSpecified;
            }
            set {
                this.exportFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute()]
        public RecordRef taxAccount {
            get {
                return this.taxAccountField;
            }
            set {
                this.taxAccountField = value;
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
        public string state {
            get {
                return this.stateField;
            }
            set {
                this.stateField = value;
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
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [XmlArrayAttribute()]
        [XmlArrayItemAttribute("customField", Namespace = "urn:core_2020_1.platform.webservices.netsuite.com", IsNullable = false)]
        public CustomFieldRef[] customFieldList {
            get {
                return this.customFieldListField;
            }
            set {
                this.customFieldListField = value;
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
