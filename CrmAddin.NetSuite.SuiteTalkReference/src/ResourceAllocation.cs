using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
    public class TokenPassportSignature {
        
        private string algorithmField;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string algorithm {
            get {
                return this.algorithmField;
            }
            set {
                this.algorithmField = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
    public class Preferences {
        
        private bool warningAsErrorField;
        
        private bool warningAsErrorFieldSpecified;
        
        private bool disableMandatoryCustomFieldValidationField;
        
        private bool disableMandatoryCustomFieldValidationFieldSpecified;
        
        private bool disableSystemNotesForCustomFieldsField;
        
        private bool disableSystemNotesForCustomFieldsFieldSpecified;
        
        private bool ignoreReadOnlyFieldsField;
        
        private bool ignoreReadOnlyFieldsFieldSpecified;
        
        private bool runServerSuiteScriptAndTriggerWorkflowsField;
        
        private bool runServerSuiteScriptAndTriggerWorkflowsFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool warningAsError {
            get {
                return this.warningAsErrorField;
            }
            set {
                this.warningAsErrorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool warningAsErrorSpecified {
            get {
                return this.warningAsErrorFieldSpecified;
            }
            set {
                this.warningAsErrorFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool disableMandatoryCustomFieldValidation {
            get {
                return this.disableMandatoryCustomFieldValidationField;
            }
            set {
                this.disableMandatoryCustomFieldValidationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool disableMandatoryCustomFieldValidationSpecified {
            get {
                return this.disableMandatoryCustomFieldValidationFieldSpecified;
            }
            set {
                this.disableMandatoryCustomFieldValidationFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool disableSystemNotesForCustomFields {
            get {
                return this.disableSystemNotesForCustomFieldsField;
            }
            set {
                this.disableSystemNotesForCustomFieldsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool disableSystemNotesForCustomFieldsSpecified {
            get {
                return this.disableSystemNotesForCustomFieldsFieldSpecified;
            }
            set {
                this.disableSystemNotesForCustomFieldsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool ignoreReadOnlyFields {
            get {
                return this.ignoreReadOnlyFieldsField;
            }
            set {
                this.ignoreReadOnlyFieldsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ignoreReadOnlyFieldsSpecified {
            get {
                return this.ignoreReadOnlyFieldsFieldSpecified;
            }
            set {
                this.ignoreReadOnlyFieldsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool runServerSuiteScriptAndTriggerWorkflows {
            get {
                return this.runServerSuiteScriptAndTriggerWorkflowsField;
            }
            set {
                this.runServerSuiteScriptAndTriggerWorkflowsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool runServerSuiteScriptAndTriggerWorkflowsSpecified {
            get {
                return this.runServerSuiteScriptAndTriggerWorkflowsFieldSpecified;
            }
            set {
                this.runServerSuiteScriptAndTriggerWorkflowsFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ResourceAllocation))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ProjectTask))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PhoneCall))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Task))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CalendarEvent))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HcmJob))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PayrollItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Employee))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MerchandiseHierarchyNode))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PaymentCardToken))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GeneralToken))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PaymentCard))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BomRevision))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Bom))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ConsolidatedExchangeRate))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FairValuePrice))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemAccountMapping))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GlobalAccountMapping))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BillingSchedule))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TaxAcct))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemRevision))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemGroup))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OtherNameCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerMessage))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Nexus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CostCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RevRecTemplate))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RevRecSchedule))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InventoryNumber))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PricingGroup))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BudgetCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AccountingPeriod))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(State))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LotNumberedAssemblyItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SerializedAssemblyItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AssemblyItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(KitItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VendorCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PartnerCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GiftCertificate))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Subsidiary))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GiftCertificateItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LotNumberedInventoryItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SerializedInventoryItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TaxType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TaxGroup))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SalesTaxItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Bin))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ContactRole))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UnitsType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Location))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Classification))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Department))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Account))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ExpenseCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Currency))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OtherChargeSaleItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ServiceSaleItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ServicePurchaseItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ServiceResaleItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OtherChargePurchaseItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OtherChargeResaleItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NonInventoryResaleItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NonInventorySaleItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NonInventoryPurchaseItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SubtotalItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PaymentItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MarkupItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DownloadItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DiscountItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DescriptionItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InventoryItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LeadSource))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PaymentMethod))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NoteType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Term))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(WinLossReason))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PriceLevel))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SalesRole))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ContactCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InboundShipment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PurchaseRequisition))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VendorReturnAuthorization))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VendorCredit))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VendorPayment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemReceipt))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PurchaseOrder))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VendorBill))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Usage))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Estimate))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CashSale))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Invoice))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemFulfillment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SalesOrder))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Opportunity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PeriodEndJournal))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AdvInterCompanyJournalEntry))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(StatisticalJournalEntry))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InterCompanyJournalEntry))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(JournalEntry))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemSupplyPlan))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemDemandPlan))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InventoryCostRevaluation))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(WorkOrderClose))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(WorkOrderCompletion))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(WorkOrderIssue))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BinWorksheet))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BinTransfer))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InventoryTransfer))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(WorkOrder))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InterCompanyTransferOrder))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TransferOrder))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AssemblyUnbuild))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AssemblyBuild))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InventoryAdjustment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CouponCode))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PromotionCode))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CampaignSubscription))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CampaignVertical))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CampaignResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CampaignOffer))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CampaignChannel))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CampaignSearchEngine))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CampaignFamily))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CampaignAudience))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CampaignCategory))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Campaign))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Folder))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Paycheck))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TimeSheet))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TimeEntry))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PaycheckJournal))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ExpenseReport))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TimeBill))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Deposit))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Check))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Budget))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(File))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Message))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Note))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VendorSubsidiaryRelationship))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerSubsidiaryRelationship))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BillingAccount))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(JobStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(JobType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Job))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EntityGroup))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Vendor))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Partner))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Customer))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Contact))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Issue))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Topic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Solution))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SupportCasePriority))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SupportCaseIssue))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SupportCaseOrigin))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SupportCaseType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SupportCaseStatus))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SupportCase))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Charge))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DepositApplication))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerDeposit))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerRefund))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CreditMemo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ReturnAuthorization))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomerPayment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CashRefund))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ManufacturingOperationTask))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ManufacturingRouting))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ManufacturingCostTemplate))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LandedCost))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomPurchase))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(InventoryDetail))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Address))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomSale))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomSegment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomTransaction))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomFieldType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemNumberCustomField))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomRecordCustomField))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemOptionCustomField))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TransactionColumnCustomField))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TransactionBodyCustomField))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ItemCustomField))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OtherCustomField))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CrmCustomField))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EntityCustomField))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomRecordType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomList))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CustomRecord))]
    public abstract class Record {
        
        private string[] nullFieldListField;
        
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("name", IsNullable=false)]
        public string[] nullFieldList {
            get {
                return this.nullFieldListField;
            }
            set {
                this.nullFieldListField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:scheduling_2020_1.activities.webservices.netsuite.com")]
    public class ResourceAllocation : Record {
        
        private RecordRef requestedbyField;
        
        private ResourceAllocationApprovalStatus approvalStatusField;
        
        private bool approvalStatusFieldSpecified;
        
        private RecordRef nextApproverField;
        
        private RecordRef allocationResourceField;
        
        private RecordRef projectField;
        
        private string notesField;
        
        private System.DateTime startDateField;
        
        private bool startDateFieldSpecified;
        
        private System.DateTime endDateField;
        
        private bool endDateFieldSpecified;
        
        private double allocationAmountField;
        
        private bool allocationAmountFieldSpecified;
        
        private ResourceAllocationAllocationUnit allocationUnitField;
        
        private bool allocationUnitFieldSpecified;
        
        private double numberHoursField;
        
        private bool numberHoursFieldSpecified;
        
        private double percentOfTimeField;
        
        private bool percentOfTimeFieldSpecified;
        
        private RecordRef allocationTypeField;
        
        private RecordRef customFormField;
        
        private CustomFieldRef[] customFieldListField;
        
        private string internalIdField;
        
        private string externalIdField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public RecordRef requestedby {
            get {
                return this.requestedbyField;
            }
            set {
                this.requestedbyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ResourceAllocationApprovalStatus approvalStatus {
            get {
                return this.approvalStatusField;
            }
            set {
                this.approvalStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool approvalStatusSpecified {
            get {
                return this.approvalStatusFieldSpecified;
            }
            set {
                this.approvalStatusFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public RecordRef nextApprover {
            get {
                return this.nextApproverField;
            }
            set {
                this.nextApproverField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public RecordRef allocationResource {
            get {
                return this.allocationResourceField;
            }
            set {
                this.allocationResourceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public RecordRef project {
            get {
                return this.projectField;
            }
            set {
                this.projectField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string notes {
            get {
                return this.notesField;
            }
            set {
                this.notesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public System.DateTime startDate {
            get {
                return this.startDateField;
            }
            set {
                this.startDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool startDateSpecified {
            get {
                return this.startDateFieldSpecified;
            }
            set {
                this.startDateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public System.DateTime endDate {
            get {
                return this.endDateField;
            }
            set {
                this.endDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool endDateSpecified {
            get {
                return this.endDateFieldSpecified;
            }
            set {
                this.endDateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public double allocationAmount {
            get {
                return this.allocationAmountField;
            }
            set {
                this.allocationAmountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool allocationAmountSpecified {
            get {
                return this.allocationAmountFieldSpecified;
            }
            set {
                this.allocationAmountFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ResourceAllocationAllocationUnit allocationUnit {
            get {
                return this.allocationUnitField;
            }
            set {
                this.allocationUnitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool allocationUnitSpecified {
            get {
                return this.allocationUnitFieldSpecified;
            }
            set {
                this.allocationUnitFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public double numberHours {
            get {
                return this.numberHoursField;
            }
            set {
                this.numberHoursField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool numberHoursSpecified {
            get {
                return this.numberHoursFieldSpecified;
            }
            set {
                this.numberHoursFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public double percentOfTime {
            get {
                return this.percentOfTimeField;
            }
            set {
                this.percentOfTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool percentOfTimeSpecified {
            get {
                return this.percentOfTimeFieldSpecified;
            }
            set {
                this.percentOfTimeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public RecordRef allocationType {
            get {
                return this.allocationTypeField;
            }
            set {
                this.allocationTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public RecordRef customForm {
            get {
                return this.customFormField;
            }
            set {
                this.customFormField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace="urn:core_2020_1.platform.webservices.netsuite.com", IsNullable=false)]
        public CustomFieldRef[] customFieldList {
            get {
                return this.customFieldListField;
            }
            set {
                this.customFieldListField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId {
            get {
                return this.internalIdField;
            }
            set {
                this.internalIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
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
