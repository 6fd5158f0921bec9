namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ResourceAllocationSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ProjectTaskSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PhoneCallSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TaskSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CalendarEventSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HcmJobSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PayrollItemSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EmployeeSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MerchandiseHierarchyNodeSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PaymentOptionSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PaymentInstrumentSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BomRevisionSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BomSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TaxTypeSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SalesTaxItemSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TaxGroupSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ConsolidatedExchangeRateSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CostCategorySearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FairValuePriceSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemAccountMappingSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GlobalAccountMappingSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BillingScheduleSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemRevisionSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CurrencyRateSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerMessageSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OtherNameCategorySearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NexusSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RevRecTemplateSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RevRecScheduleSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InventoryNumberSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PricingGroupSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UnitsTypeSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(WinLossReasonSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VendorCategorySearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TermSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SalesRoleSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PriceLevelSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PaymentMethodSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PartnerCategorySearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NoteTypeSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ExpenseCategorySearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerCategorySearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ContactRoleSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ContactCategorySearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AccountingPeriodSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GiftCertificateSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SubsidiarySearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BinSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LocationSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ClassificationSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DepartmentSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AccountSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InboundShipmentSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UsageSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AccountingTransactionSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TransactionSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OpportunitySearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemSupplyPlanSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemDemandPlanSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CouponCodeSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PromotionCodeSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CampaignSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FolderSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FileSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PaycheckSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TimeSheetSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TimeEntrySearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TimeBillSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BudgetSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SiteCategorySearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MessageSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NoteSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VendorSubsidiaryRelationshipSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerSubsidiaryRelationshipSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BillingAccountSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OriginatingLeadSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(JobTypeSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(JobStatusSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerStatusSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(JobSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EntityGroupSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VendorSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PartnerSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ContactSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(IssueSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TopicSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SolutionSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SupportCaseSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ChargeSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ManufacturingOperationTaskSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ManufacturingRoutingSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ManufacturingCostTemplateSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomListSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomRecordSearchRow))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PaymentOptionSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PaymentInstrumentSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InstallmentSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VendorSubsidiaryRelationshipSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerSubsidiaryRelationshipSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MerchandiseHierarchyNodeSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EntityTaxRegistrationSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MseSubsidiarySearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AssemblyItemBomSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InboundShipmentSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BomRevisionComponentSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BomRevisionSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BomSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HcmJobSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PaycheckSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TaxTypeSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SalesTaxItemSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TaxGroupSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TaxDetailSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ConsolidatedExchangeRateSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CostCategorySearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UsageSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FairValuePriceSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BillingAccountSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AddressSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AccountingTransactionSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TimeSheetSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TimeEntrySearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemAccountMappingSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GlobalAccountMappingSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BillingScheduleSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ChargeSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ResourceAllocationSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ManufacturingOperationTaskSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ManufacturingRoutingSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ManufacturingCostTemplateSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PayrollItemSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CouponCodeSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemRevisionSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CurrencyRateSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemSupplyPlanSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemDemandPlanSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerMessageSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OtherNameCategorySearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NexusSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PricingSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemBinNumberSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InventoryNumberBinSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InventoryNumberSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PricingGroupSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomListSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UnitsTypeSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OriginatingLeadSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(WinLossReasonSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VendorCategorySearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TermSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SalesRoleSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PriceLevelSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PaymentMethodSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PartnerCategorySearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NoteTypeSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(JobTypeSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(JobStatusSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ExpenseCategorySearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerStatusSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerCategorySearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ContactRoleSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ContactCategorySearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AccountingPeriodSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ProjectTaskAssignmentSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ProjectTaskSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BudgetSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PromotionCodeSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EntityGroupSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CampaignSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(IssueSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(JobSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FileSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FolderSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GiftCertificateSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SubsidiarySearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TopicSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SolutionSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TimeBillSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SiteCategorySearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VendorSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PartnerSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TransactionSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ClassificationSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LocationSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DepartmentSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BinSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RevRecTemplateSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RevRecScheduleSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AccountSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomRecordSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NoteSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MessageSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SupportCaseSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PhoneCallSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EmployeeSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OpportunitySearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TaskSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CalendarEventSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ContactSearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EntitySearchRowBasic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InventoryDetailSearchRowBasic))]
    [System.Xml.Serialization.XmlType(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
    public abstract class SearchRow {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:scheduling_2020_1.activities.webservices.netsuite.com")]
    public class ProjectTaskSearchRow : SearchRow {
        
        private ProjectTaskSearchRowBasic basicField;
        
        private JobSearchRowBasic jobJoinField;
        
        private ProjectTaskSearchRowBasic predecessorJoinField;
        
        private ProjectTaskAssignmentSearchRowBasic projectTaskAssignmentJoinField;
        
        private ResourceAllocationSearchRowBasic resourceAllocationJoinField;
        
        private ProjectTaskSearchRowBasic successorJoinField;
        
        private TimeBillSearchRowBasic timeJoinField;
        
        private TransactionSearchRowBasic transactionJoinField;
        
        private EmployeeSearchRowBasic userJoinField;
        
        private NoteSearchRowBasic userNotesJoinField;
        
        private CustomSearchRowBasic[] customSearchJoinField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public ProjectTaskSearchRowBasic basic {
            get {
                return this.basicField;
            }
            set {
                this.basicField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public JobSearchRowBasic jobJoin {
            get {
                return this.jobJoinField;
            }
            set {
                this.jobJoinField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public ProjectTaskSearchRowBasic predecessorJoin {
            get {
                return this.predecessorJoinField;
            }
            set {
                this.predecessorJoinField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public ProjectTaskAssignmentSearchRowBasic projectTaskAssignmentJoin {
            get {
                return this.projectTaskAssignmentJoinField;
            }
            set {
                this.projectTaskAssignmentJoinField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public ResourceAllocationSearchRowBasic resourceAllocationJoin {
            get {
                return this.resourceAllocationJoinField;
            }
            set {
                this.resourceAllocationJoinField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public ProjectTaskSearchRowBasic successorJoin {
            get {
                return this.successorJoinField;
            }
            set {
                this.successorJoinField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public TimeBillSearchRowBasic timeJoin {
            get {
                return this.timeJoinField;
            }
            set {
                this.timeJoinField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public TransactionSearchRowBasic transactionJoin {
            get {
                return this.transactionJoinField;
            }
            set {
                this.transactionJoinField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public EmployeeSearchRowBasic userJoin {
            get {
                return this.userJoinField;
            }
            set {
                this.userJoinField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public NoteSearchRowBasic userNotesJoin {
            get {
                return this.userNotesJoinField;
            }
            set {
                this.userNotesJoinField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("customSearchJoin")]
        public CustomSearchRowBasic[] customSearchJoin {
            get {
                return this.customSearchJoinField;
            }
            set {
                this.customSearchJoinField = value;
            }
        }
    }
}
