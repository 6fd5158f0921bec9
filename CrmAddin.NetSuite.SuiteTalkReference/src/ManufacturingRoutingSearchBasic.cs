namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {


    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public partial class ManufacturingRoutingSearchBasic : SearchRecordBasic {
        
        private SearchBooleanField autoCalculateLagField;
        
        private SearchMultiSelectField billOfMaterialsField;
        
        private SearchMultiSelectField externalIdField;
        
        private SearchStringField externalIdStringField;
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchBooleanField isDefaultField;
        
        private SearchBooleanField isInactiveField;
        
        private SearchMultiSelectField itemField;
        
        private SearchDoubleField lagAmountField;
        
        private SearchEnumMultiSelectField lagTypeField;
        
        private SearchStringField lagUnitsField;
        
        private SearchMultiSelectField locationField;
        
        private SearchMultiSelectField manufacturingCostTemplateField;
        
        private SearchMultiSelectField manufacturingWorkCenterField;
        
        private SearchStringField memoField;
        
        private SearchStringField nameField;
        
        private SearchStringField operationNameField;
        
        private SearchDoubleField operationYieldField;
        
        private SearchDoubleField runRateField;
        
        private SearchLongField sequenceField;
        
        private SearchDoubleField setupTimeField;
        
        private SearchMultiSelectField subsidiaryField;
        
        private SearchCustomField[] customFieldListField;

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField autoCalculateLag {
            get => this.autoCalculateLagField;
            set => this.autoCalculateLagField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField billOfMaterials {
            get => this.billOfMaterialsField;
            set => this.billOfMaterialsField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField externalId {
            get => this.externalIdField;
            set => this.externalIdField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField externalIdString {
            get => this.externalIdStringField;
            set => this.externalIdStringField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField internalId {
            get => this.internalIdField;
            set => this.internalIdField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField internalIdNumber {
            get => this.internalIdNumberField;
            set => this.internalIdNumberField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField isDefault {
            get => this.isDefaultField;
            set => this.isDefaultField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField isInactive {
            get => this.isInactiveField;
            set => this.isInactiveField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField item {
            get => this.itemField;
            set => this.itemField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField lagAmount {
            get => this.lagAmountField;
            set => this.lagAmountField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchEnumMultiSelectField lagType {
            get => this.lagTypeField;
            set => this.lagTypeField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField lagUnits {
            get => this.lagUnitsField;
            set => this.lagUnitsField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField location {
            get => this.locationField;
            set => this.locationField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField manufacturingCostTemplate {
            get => this.manufacturingCostTemplateField;
            set => this.manufacturingCostTemplateField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField manufacturingWorkCenter {
            get => this.manufacturingWorkCenterField;
            set => this.manufacturingWorkCenterField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField memo {
            get => this.memoField;
            set => this.memoField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField name {
            get => this.nameField;
            set => this.nameField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField operationName {
            get => this.operationNameField;
            set => this.operationNameField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField operationYield {
            get => this.operationYieldField;
            set => this.operationYieldField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField runRate {
            get => this.runRateField;
            set => this.runRateField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField sequence {
            get => this.sequenceField;
            set => this.sequenceField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField setupTime {
            get => this.setupTimeField;
            set => this.setupTimeField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField subsidiary {
            get => this.subsidiaryField;
            set => this.subsidiaryField = value;
        }

        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace="urn:core_2020_1.platform.webservices.netsuite.com", IsNullable=false)]
        public SearchCustomField[] customFieldList {
            get => this.customFieldListField;
            set => this.customFieldListField = value;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public partial class ManufacturingCostTemplateSearchBasic : SearchRecordBasic {
        
        private SearchMultiSelectField externalIdField;
        
        private SearchStringField externalIdStringField;
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchBooleanField isInactiveField;
        
        private SearchMultiSelectField itemField;
        
        private SearchStringField memoField;
        
        private SearchStringField nameField;
        
        private SearchMultiSelectField subsidiaryField;
        
        private SearchCustomField[] customFieldListField;

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField externalId {
            get => this.externalIdField;
            set => this.externalIdField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField externalIdString {
            get => this.externalIdStringField;
            set => this.externalIdStringField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField internalId {
            get => this.internalIdField;
            set => this.internalIdField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField internalIdNumber {
            get => this.internalIdNumberField;
            set => this.internalIdNumberField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField isInactive {
            get => this.isInactiveField;
            set => this.isInactiveField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField item {
            get => this.itemField;
            set => this.itemField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField memo {
            get => this.memoField;
            set => this.memoField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField name {
            get => this.nameField;
            set => this.nameField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField subsidiary {
            get => this.subsidiaryField;
            set => this.subsidiaryField = value;
        }

        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace="urn:core_2020_1.platform.webservices.netsuite.com", IsNullable=false)]
        public SearchCustomField[] customFieldList {
            get => this.customFieldListField;
            set => this.customFieldListField = value;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public partial class PayrollItemSearchBasic : SearchRecordBasic {
        
        private SearchMultiSelectField expenseAccountField;
        
        private SearchMultiSelectField externalIdField;
        
        private SearchStringField externalIdStringField;
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchEnumMultiSelectField itemTypeNoHierarchyField;
        
        private SearchMultiSelectField liabilityAccountField;
        
        private SearchStringField nameField;
        
        private SearchMultiSelectField subsidiaryField;
        
        private SearchMultiSelectField vendorField;
        
        private SearchCustomField[] customFieldListField;

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField expenseAccount {
            get => this.expenseAccountField;
            set => this.expenseAccountField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField externalId {
            get => this.externalIdField;
            set => this.externalIdField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField externalIdString {
            get => this.externalIdStringField;
            set => this.externalIdStringField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField internalId {
            get => this.internalIdField;
            set => this.internalIdField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField internalIdNumber {
            get => this.internalIdNumberField;
            set => this.internalIdNumberField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchEnumMultiSelectField itemTypeNoHierarchy {
            get => this.itemTypeNoHierarchyField;
            set => this.itemTypeNoHierarchyField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField liabilityAccount {
            get => this.liabilityAccountField;
            set => this.liabilityAccountField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField name {
            get => this.nameField;
            set => this.nameField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField subsidiary {
            get => this.subsidiaryField;
            set => this.subsidiaryField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField vendor {
            get => this.vendorField;
            set => this.vendorField = value;
        }

        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace="urn:core_2020_1.platform.webservices.netsuite.com", IsNullable=false)]
        public SearchCustomField[] customFieldList {
            get => this.customFieldListField;
            set => this.customFieldListField = value;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public partial class CouponCodeSearchBasic : SearchRecordBasic {
        
        private SearchStringField codeField;
        
        private SearchDateField dateSentField;
        
        private SearchMultiSelectField externalIdField;
        
        private SearchStringField externalIdStringField;
        
        private SearchLongField idField;
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchMultiSelectField promotionField;
        
        private SearchMultiSelectField recipientField;
        
        private SearchLongField useCountField;
        
        private SearchBooleanField usedField;

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField code {
            get => this.codeField;
            set => this.codeField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField dateSent {
            get => this.dateSentField;
            set => this.dateSentField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField externalId {
            get => this.externalIdField;
            set => this.externalIdField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField externalIdString {
            get => this.externalIdStringField;
            set => this.externalIdStringField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField id {
            get => this.idField;
            set => this.idField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField internalId {
            get => this.internalIdField;
            set => this.internalIdField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField internalIdNumber {
            get => this.internalIdNumberField;
            set => this.internalIdNumberField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField promotion {
            get => this.promotionField;
            set => this.promotionField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField recipient {
            get => this.recipientField;
            set => this.recipientField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField useCount {
            get => this.useCountField;
            set => this.useCountField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField used {
            get => this.usedField;
            set => this.usedField = value;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public partial class ItemRevisionSearchBasic : SearchRecordBasic {
        
        private SearchDateField effectiveDateField;
        
        private SearchMultiSelectField externalIdField;
        
        private SearchStringField externalIdStringField;
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchMultiSelectField itemField;
        
        private SearchStringField nameField;
        
        private SearchDateField obsoleteDateField;

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField effectiveDate {
            get => this.effectiveDateField;
            set => this.effectiveDateField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField externalId {
            get => this.externalIdField;
            set => this.externalIdField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField externalIdString {
            get => this.externalIdStringField;
            set => this.externalIdStringField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField internalId {
            get => this.internalIdField;
            set => this.internalIdField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField internalIdNumber {
            get => this.internalIdNumberField;
            set => this.internalIdNumberField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField item {
            get => this.itemField;
            set => this.itemField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField name {
            get => this.nameField;
            set => this.nameField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField obsoleteDate {
            get => this.obsoleteDateField;
            set => this.obsoleteDateField = value;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public partial class CurrencyRateSearchBasic : SearchRecordBasic {
        
        private SearchMultiSelectField baseCurrencyField;
        
        private SearchDateField effectiveDateField;
        
        private SearchDoubleField exchangeRateField;
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchMultiSelectField transactionCurrencyField;

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField baseCurrency {
            get => this.baseCurrencyField;
            set => this.baseCurrencyField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField effectiveDate {
            get => this.effectiveDateField;
            set => this.effectiveDateField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField exchangeRate {
            get => this.exchangeRateField;
            set => this.exchangeRateField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField internalId {
            get => this.internalIdField;
            set => this.internalIdField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField internalIdNumber {
            get => this.internalIdNumberField;
            set => this.internalIdNumberField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField transactionCurrency {
            get => this.transactionCurrencyField;
            set => this.transactionCurrencyField = value;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public partial class ItemDemandPlanSearchBasic : SearchRecordBasic {
        
        private SearchMultiSelectField alternateSourceItemField;
        
        private SearchLongField analysisDurationField;
        
        private SearchDateField demandDateField;
        
        private SearchMultiSelectField externalIdField;
        
        private SearchStringField externalIdStringField;
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchMultiSelectField itemField;
        
        private SearchDateField lastModifiedDateField;
        
        private SearchMultiSelectField locationField;
        
        private SearchStringField memoField;
        
        private SearchLongField projectionDurationField;
        
        private SearchMultiSelectField projectionIntervalField;
        
        private SearchEnumMultiSelectField projectionMethodField;
        
        private SearchDateField projectionStartDateField;
        
        private SearchDoubleField quantityField;
        
        private SearchMultiSelectField subsidiaryField;
        
        private SearchMultiSelectField unitsField;
        
        private SearchCustomField[] customFieldListField;

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField alternateSourceItem {
            get => this.alternateSourceItemField;
            set => this.alternateSourceItemField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField analysisDuration {
            get => this.analysisDurationField;
            set => this.analysisDurationField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField demandDate {
            get => this.demandDateField;
            set => this.demandDateField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField externalId {
            get => this.externalIdField;
            set => this.externalIdField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField externalIdString {
            get => this.externalIdStringField;
            set => this.externalIdStringField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField internalId {
            get => this.internalIdField;
            set => this.internalIdField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField internalIdNumber {
            get => this.internalIdNumberField;
            set => this.internalIdNumberField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField item {
            get => this.itemField;
            set => this.itemField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField lastModifiedDate {
            get => this.lastModifiedDateField;
            set => this.lastModifiedDateField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField location {
            get => this.locationField;
            set => this.locationField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField memo {
            get => this.memoField;
            set => this.memoField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField projectionDuration {
            get => this.projectionDurationField;
            set => this.projectionDurationField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField projectionInterval {
            get => this.projectionIntervalField;
            set => this.projectionIntervalField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchEnumMultiSelectField projectionMethod {
            get => this.projectionMethodField;
            set => this.projectionMethodField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField projectionStartDate {
            get => this.projectionStartDateField;
            set => this.projectionStartDateField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField quantity {
            get => this.quantityField;
            set => this.quantityField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField subsidiary {
            get => this.subsidiaryField;
            set => this.subsidiaryField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField units {
            get => this.unitsField;
            set => this.unitsField = value;
        }

        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace="urn:core_2020_1.platform.webservices.netsuite.com", IsNullable=false)]
        public SearchCustomField[] customFieldList {
            get => this.customFieldListField;
            set => this.customFieldListField = value;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public partial class CustomerMessageSearchBasic : SearchRecordBasic {
        
        private SearchStringField descriptionField;
        
        private SearchMultiSelectField externalIdField;
        
        private SearchStringField externalIdStringField;
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchBooleanField isInactiveField;
        
        private SearchStringField nameField;
        
        private SearchBooleanField preferredField;

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField description {
            get => this.descriptionField;
            set => this.descriptionField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField externalId {
            get => this.externalIdField;
            set => this.externalIdField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField externalIdString {
            get => this.externalIdStringField;
            set => this.externalIdStringField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField internalId {
            get => this.internalIdField;
            set => this.internalIdField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField internalIdNumber {
            get => this.internalIdNumberField;
            set => this.internalIdNumberField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField isInactive {
            get => this.isInactiveField;
            set => this.isInactiveField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField name {
            get => this.nameField;
            set => this.nameField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField preferred {
            get => this.preferredField;
            set => this.preferredField = value;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public partial class OtherNameCategorySearchBasic : SearchRecordBasic {
        
        private SearchMultiSelectField externalIdField;
        
        private SearchStringField externalIdStringField;
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchBooleanField isInactiveField;
        
        private SearchStringField nameField;

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField externalId {
            get => this.externalIdField;
            set => this.externalIdField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField externalIdString {
            get => this.externalIdStringField;
            set => this.externalIdStringField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField internalId {
            get => this.internalIdField;
            set => this.internalIdField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField internalIdNumber {
            get => this.internalIdNumberField;
            set => this.internalIdNumberField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField isInactive {
            get => this.isInactiveField;
            set => this.isInactiveField = value;
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField name {
            get => this.nameField;
            set => this.nameField = value;
        }
    }
}
