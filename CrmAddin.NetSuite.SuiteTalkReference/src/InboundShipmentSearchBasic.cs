namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public partial class InboundShipmentSearchBasic : SearchRecordBasic {
        
        private SearchDateField actualDeliveryDateField;
        
        private SearchDateField actualShippingDateField;
        
        private SearchStringField billOfLadingField;
        
        private SearchDateField createdDateField;
        
        private SearchMultiSelectField currencyField;
        
        private SearchStringField descriptionField;
        
        private SearchDateField expectedDeliveryDateField;
        
        private SearchDoubleField expectedRateField;
        
        private SearchDateField expectedShippingDateField;
        
        private SearchMultiSelectField externalDocumentNumberField;
        
        private SearchMultiSelectField externalIdField;
        
        private SearchStringField externalIdStringField;
        
        private SearchMultiSelectField incotermField;
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchMultiSelectField itemField;
        
        private SearchDateField itemEffectiveDateField;
        
        private SearchDoubleField itemExchangeRateField;
        
        private SearchEnumMultiSelectField landedCostAllocationMethodField;
        
        private SearchDoubleField landedCostAmountField;
        
        private SearchMultiSelectField landedCostCostCategoryField;
        
        private SearchMultiSelectField landedCostCurrencyField;
        
        private SearchDateField landedCostEffectiveDateField;
        
        private SearchDoubleField landedCostExchangeRateField;
        
        private SearchStringField memoField;
        
        private SearchDoubleField poAmountField;
        
        private SearchDoubleField poRateField;
        
        private SearchMultiSelectField purchaseOrderField;
        
        private SearchDoubleField quantityBilledField;
        
        private SearchDoubleField quantityExpectedField;
        
        private SearchDoubleField quantityReceivedField;
        
        private SearchDoubleField quantityRemainingField;
        
        private SearchMultiSelectField receivingLocationField;
        
        private SearchMultiSelectField shipmentBaseCurrencyField;
        
        private SearchMultiSelectField shipmentNumberField;
        
        private SearchEnumMultiSelectField statusField;
        
        private SearchDoubleField totalUnitCostField;
        
        private SearchMultiSelectField unitField;
        
        private SearchDoubleField unitLandedCostField;
        
        private SearchMultiSelectField vendorField;
        
        private SearchStringField vesselNumberField;
        
        private SearchCustomField[] customFieldListField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField actualDeliveryDate {
            get {
                return this.actualDeliveryDateField;
            }
            set {
                this.actualDeliveryDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField actualShippingDate {
            get {
                return this.actualShippingDateField;
            }
            set {
                this.actualShippingDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField billOfLading {
            get {
                return this.billOfLadingField;
            }
            set {
                this.billOfLadingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField createdDate {
            get {
                return this.createdDateField;
            }
            set {
                this.createdDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField currency {
            get {
                return this.currencyField;
            }
            set {
                this.currencyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField expectedDeliveryDate {
            get {
                return this.expectedDeliveryDateField;
            }
            set {
                this.expectedDeliveryDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField expectedRate {
            get {
                return this.expectedRateField;
            }
            set {
                this.expectedRateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField expectedShippingDate {
            get {
                return this.expectedShippingDateField;
            }
            set {
                this.expectedShippingDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField externalDocumentNumber {
            get {
                return this.externalDocumentNumberField;
            }
            set {
                this.externalDocumentNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField externalId {
            get {
                return this.externalIdField;
            }
            set {
                this.externalIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField externalIdString {
            get {
                return this.externalIdStringField;
            }
            set {
                this.externalIdStringField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField incoterm {
            get {
                return this.incotermField;
            }
            set {
                this.incotermField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField internalId {
            get {
                return this.internalIdField;
            }
            set {
                this.internalIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField internalIdNumber {
            get {
                return this.internalIdNumberField;
            }
            set {
                this.internalIdNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField itemEffectiveDate {
            get {
                return this.itemEffectiveDateField;
            }
            set {
                this.itemEffectiveDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField itemExchangeRate {
            get {
                return this.itemExchangeRateField;
            }
            set {
                this.itemExchangeRateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchEnumMultiSelectField landedCostAllocationMethod {
            get {
                return this.landedCostAllocationMethodField;
            }
            set {
                this.landedCostAllocationMethodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField landedCostAmount {
            get {
                return this.landedCostAmountField;
            }
            set {
                this.landedCostAmountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField landedCostCostCategory {
            get {
                return this.landedCostCostCategoryField;
            }
            set {
                this.landedCostCostCategoryField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField landedCostCurrency {
            get {
                return this.landedCostCurrencyField;
            }
            set {
                this.landedCostCurrencyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField landedCostEffectiveDate {
            get {
                return this.landedCostEffectiveDateField;
            }
            set {
                this.landedCostEffectiveDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField landedCostExchangeRate {
            get {
                return this.landedCostExchangeRateField;
            }
            set {
                this.landedCostExchangeRateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField memo {
            get {
                return this.memoField;
            }
            set {
                this.memoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField poAmount {
            get {
                return this.poAmountField;
            }
            set {
                this.poAmountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField poRate {
            get {
                return this.poRateField;
            }
            set {
                this.poRateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField purchaseOrder {
            get {
                return this.purchaseOrderField;
            }
            set {
                this.purchaseOrderField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField quantityBilled {
            get {
                return this.quantityBilledField;
            }
            set {
                this.quantityBilledField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField quantityExpected {
            get {
                return this.quantityExpectedField;
            }
            set {
                this.quantityExpectedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField quantityReceived {
            get {
                return this.quantityReceivedField;
            }
            set {
                this.quantityReceivedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField quantityRemaining {
            get {
                return this.quantityRemainingField;
            }
            set {
                this.quantityRemainingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField receivingLocation {
            get {
                return this.receivingLocationField;
            }
            set {
                this.receivingLocationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField shipmentBaseCurrency {
            get {
                return this.shipmentBaseCurrencyField;
            }
            set {
                this.shipmentBaseCurrencyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField shipmentNumber {
            get {
                return this.shipmentNumberField;
            }
            set {
                this.shipmentNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchEnumMultiSelectField status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField totalUnitCost {
            get {
                return this.totalUnitCostField;
            }
            set {
                this.totalUnitCostField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField unit {
            get {
                return this.unitField;
            }
            set {
                this.unitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField unitLandedCost {
            get {
                return this.unitLandedCostField;
            }
            set {
                this.unitLandedCostField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField vendor {
            get {
                return this.vendorField;
            }
            set {
                this.vendorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField vesselNumber {
            get {
                return this.vesselNumberField;
            }
            set {
                this.vesselNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace="urn:core_2020_1.platform.webservices.netsuite.com", IsNullable=false)]
        public SearchCustomField[] customFieldList {
            get {
                return this.customFieldListField;
            }
            set {
                this.customFieldListField = value;
            }
        }
    }
}
