namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PaymentOptionSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PaymentInstrumentSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InstallmentSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VendorSubsidiaryRelationshipSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerSubsidiaryRelationshipSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MerchandiseHierarchyNodeSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EntityTaxRegistrationSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MseSubsidiarySearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AssemblyItemBomSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InboundShipmentSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BomRevisionComponentSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BomRevisionSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BomSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HcmJobSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PaycheckSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TaxTypeSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SalesTaxItemSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TaxGroupSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TaxDetailSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ConsolidatedExchangeRateSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CostCategorySearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UsageSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FairValuePriceSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BillingAccountSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AddressSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AccountingTransactionSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TimeSheetSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TimeEntrySearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemAccountMappingSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GlobalAccountMappingSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BillingScheduleSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ChargeSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ResourceAllocationSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ManufacturingOperationTaskSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ManufacturingRoutingSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ManufacturingCostTemplateSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PayrollItemSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CouponCodeSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemRevisionSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CurrencyRateSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemSupplyPlanSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemDemandPlanSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerMessageSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OtherNameCategorySearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NexusSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PricingSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemBinNumberSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InventoryNumberBinSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InventoryNumberSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PricingGroupSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomListSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UnitsTypeSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OriginatingLeadSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(WinLossReasonSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VendorCategorySearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TermSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SalesRoleSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PriceLevelSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PaymentMethodSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PartnerCategorySearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NoteTypeSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(JobTypeSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(JobStatusSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ExpenseCategorySearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerStatusSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerCategorySearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ContactRoleSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ContactCategorySearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AccountingPeriodSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ProjectTaskAssignmentSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ProjectTaskSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BudgetSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PromotionCodeSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EntityGroupSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CampaignSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GroupMemberSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(IssueSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(JobSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FileSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FolderSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GiftCertificateSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SubsidiarySearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TopicSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SolutionSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TimeBillSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SiteCategorySearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VendorSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PartnerSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TransactionSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ClassificationSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LocationSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DepartmentSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BinSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RevRecTemplateSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RevRecScheduleSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AccountSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomRecordSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NoteSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MessageSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SupportCaseSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PhoneCallSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EmployeeSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OpportunitySearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TaskSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CalendarEventSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ContactSearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EntitySearchBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InventoryDetailSearchBasic))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
    public abstract partial class SearchRecordBasic : SearchRecord {
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public partial class PaymentOptionSearchBasic : SearchRecordBasic {
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchEnumMultiSelectField paymentInstrumentTypeField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField internalId {
            get {
                return this.internalIdField;
            }
            set {
                this.internalIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField internalIdNumber {
            get {
                return this.internalIdNumberField;
            }
            set {
                this.internalIdNumberField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchEnumMultiSelectField paymentInstrumentType {
            get {
                return this.paymentInstrumentTypeField;
            }
            set {
                this.paymentInstrumentTypeField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public partial class PaymentInstrumentSearchBasic : SearchRecordBasic {
        
        private SearchMultiSelectField customerField;
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchBooleanField isInactiveField;
        
        private SearchEnumMultiSelectField paymentInstrumentTypeField;
        
        private SearchBooleanField preserveOnFileField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField customer {
            get {
                return this.customerField;
            }
            set {
                this.customerField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField internalId {
            get {
                return this.internalIdField;
            }
            set {
                this.internalIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField internalIdNumber {
            get {
                return this.internalIdNumberField;
            }
            set {
                this.internalIdNumberField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField isInactive {
            get {
                return this.isInactiveField;
            }
            set {
                this.isInactiveField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchEnumMultiSelectField paymentInstrumentType {
            get {
                return this.paymentInstrumentTypeField;
            }
            set {
                this.paymentInstrumentTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField preserveOnFile {
            get {
                return this.preserveOnFileField;
            }
            set {
                this.preserveOnFileField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
    public partial class SearchBooleanField {
        
        private bool searchValueField;
        
        private bool searchValueFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool searchValue {
            get {
                return this.searchValueField;
            }
            set {
                this.searchValueField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool searchValueSpecified {
            get {
                return this.searchValueFieldSpecified;
            }
            set {
                this.searchValueFieldSpecified = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public partial class InstallmentSearchBasic : SearchRecordBasic {
        
        private SearchDoubleField amountField;
        
        private SearchDoubleField amountPaidField;
        
        private SearchDoubleField amountRemainingField;
        
        private SearchLongField daysOverdueField;
        
        private SearchDateField dueDateField;
        
        private SearchDoubleField fxAmountField;
        
        private SearchDoubleField fxAmountPaidField;
        
        private SearchDoubleField fxAmountRemainingField;
        
        private SearchLongField installmentNumberField;
        
        private SearchCustomField[] customFieldListField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField amount {
            get {
                return this.amountField;
            }
            set {
                this.amountField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField amountPaid {
            get {
                return this.amountPaidField;
            }
            set {
                this.amountPaidField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField amountRemaining {
            get {
                return this.amountRemainingField;
            }
            set {
                this.amountRemainingField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField daysOverdue {
            get {
                return this.daysOverdueField;
            }
            set {
                this.daysOverdueField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField dueDate {
            get {
                return this.dueDateField;
            }
            set {
                this.dueDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField fxAmount {
            get {
                return this.fxAmountField;
            }
            set {
                this.fxAmountField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField fxAmountPaid {
            get {
                return this.fxAmountPaidField;
            }
            set {
                this.fxAmountPaidField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField fxAmountRemaining {
            get {
                return this.fxAmountRemainingField;
            }
            set {
                this.fxAmountRemainingField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField installmentNumber {
            get {
                return this.installmentNumberField;
            }
            set {
                this.installmentNumberField = value;
            }
        }
        
        /// <remarks/>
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public partial class VendorSubsidiaryRelationshipSearchBasic : SearchRecordBasic {
        
        private SearchDoubleField balanceField;
        
        private SearchDoubleField balanceBaseField;
        
        private SearchMultiSelectField baseCurrencyField;
        
        private SearchDoubleField creditLimitField;
        
        private SearchMultiSelectField entityField;
        
        private SearchMultiSelectField externalIdField;
        
        private SearchStringField externalIdStringField;
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchDoubleField inTransitBalanceField;
        
        private SearchDoubleField inTransitBalanceBaseField;
        
        private SearchBooleanField isPrimarySubField;
        
        private SearchMultiSelectField primaryCurrencyField;
        
        private SearchMultiSelectField subsidiaryField;
        
        private SearchMultiSelectField taxItemField;
        
        private SearchDoubleField unbilledOrdersField;
        
        private SearchDoubleField unbilledOrdersBaseField;
        
        private SearchCustomField[] customFieldListField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField balance {
            get {
                return this.balanceField;
            }
            set {
                this.balanceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField balanceBase {
            get {
                return this.balanceBaseField;
            }
            set {
                this.balanceBaseField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField baseCurrency {
            get {
                return this.baseCurrencyField;
            }
            set {
                this.baseCurrencyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField creditLimit {
            get {
                return this.creditLimitField;
            }
            set {
                this.creditLimitField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField entity {
            get {
                return this.entityField;
            }
            set {
                this.entityField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField externalId {
            get {
                return this.externalIdField;
            }
            set {
                this.externalIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField externalIdString {
            get {
                return this.externalIdStringField;
            }
            set {
                this.externalIdStringField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField internalId {
            get {
                return this.internalIdField;
            }
            set {
                this.internalIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField internalIdNumber {
            get {
                return this.internalIdNumberField;
            }
            set {
                this.internalIdNumberField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField inTransitBalance {
            get {
                return this.inTransitBalanceField;
            }
            set {
                this.inTransitBalanceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField inTransitBalanceBase {
            get {
                return this.inTransitBalanceBaseField;
            }
            set {
                this.inTransitBalanceBaseField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField isPrimarySub {
            get {
                return this.isPrimarySubField;
            }
            set {
                this.isPrimarySubField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField primaryCurrency {
            get {
                return this.primaryCurrencyField;
            }
            set {
                this.primaryCurrencyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField subsidiary {
            get {
                return this.subsidiaryField;
            }
            set {
                this.subsidiaryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField taxItem {
            get {
                return this.taxItemField;
            }
            set {
                this.taxItemField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField unbilledOrders {
            get {
                return this.unbilledOrdersField;
            }
            set {
                this.unbilledOrdersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField unbilledOrdersBase {
            get {
                return this.unbilledOrdersBaseField;
            }
            set {
                this.unbilledOrdersBaseField = value;
            }
        }
        
        /// <remarks/>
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public partial class CustomerSubsidiaryRelationshipSearchBasic : SearchRecordBasic {
        
        private SearchDoubleField balanceField;
        
        private SearchDoubleField depositBalanceField;
        
        private SearchMultiSelectField entityField;
        
        private SearchMultiSelectField externalIdField;
        
        private SearchStringField externalIdStringField;
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchBooleanField isPrimarySubField;
        
        private SearchMultiSelectField primaryCurrencyField;
        
        private SearchMultiSelectField subsidiaryField;
        
        private SearchDoubleField unbilledOrdersField;
        
        private SearchCustomField[] customFieldListField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField balance {
            get {
                return this.balanceField;
            }
            set {
                this.balanceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField depositBalance {
            get {
                return this.depositBalanceField;
            }
            set {
                this.depositBalanceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField entity {
            get {
                return this.entityField;
            }
            set {
                this.entityField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField externalId {
            get {
                return this.externalIdField;
            }
            set {
                this.externalIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField externalIdString {
            get {
                return this.externalIdStringField;
            }
            set {
                this.externalIdStringField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField internalId {
            get {
                return this.internalIdField;
            }
            set {
                this.internalIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField internalIdNumber {
            get {
                return this.internalIdNumberField;
            }
            set {
                this.internalIdNumberField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField isPrimarySub {
            get {
                return this.isPrimarySubField;
            }
            set {
                this.isPrimarySubField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField primaryCurrency {
            get {
                return this.primaryCurrencyField;
            }
            set {
                this.primaryCurrencyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField subsidiary {
            get {
                return this.subsidiaryField;
            }
            set {
                this.subsidiaryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField unbilledOrders {
            get {
                return this.unbilledOrdersField;
            }
            set {
                this.unbilledOrdersField = value;
            }
        }
        
        /// <remarks/>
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public partial class MerchandiseHierarchyNodeSearchBasic : SearchRecordBasic {
        
        private SearchStringField descriptionField;
        
        private SearchMultiSelectField externalIdField;
        
        private SearchStringField externalIdStringField;
        
        private SearchMultiSelectField hierarchyLevelField;
        
        private SearchMultiSelectField hierarchyVersionField;
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchStringField nameField;
        
        private SearchMultiSelectField parentNodeField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField externalId {
            get {
                return this.externalIdField;
            }
            set {
                this.externalIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField externalIdString {
            get {
                return this.externalIdStringField;
            }
            set {
                this.externalIdStringField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField hierarchyLevel {
            get {
                return this.hierarchyLevelField;
            }
            set {
                this.hierarchyLevelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField hierarchyVersion {
            get {
                return this.hierarchyVersionField;
            }
            set {
                this.hierarchyVersionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField internalId {
            get {
                return this.internalIdField;
            }
            set {
                this.internalIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField internalIdNumber {
            get {
                return this.internalIdNumberField;
            }
            set {
                this.internalIdNumberField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField parentNode {
            get {
                return this.parentNodeField;
            }
            set {
                this.parentNodeField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public partial class EntityTaxRegistrationSearchBasic : SearchRecordBasic {
        
        private SearchMultiSelectField addressField;
        
        private SearchLongField idField;
        
        private SearchEnumMultiSelectField nexusCountryField;
        
        private SearchStringField taxRegistrationNumberField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchEnumMultiSelectField nexusCountry {
            get {
                return this.nexusCountryField;
            }
            set {
                this.nexusCountryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField taxRegistrationNumber {
            get {
                return this.taxRegistrationNumberField;
            }
            set {
                this.taxRegistrationNumberField = value;
            }
        }
    }
}
