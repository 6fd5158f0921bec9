namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:relationships_2020_1.lists.webservices.netsuite.com")]
    public class CustomerSearch : SearchRecord {
        
        private CustomerSearchBasic basicField;
        
        private BillingAccountSearchBasic billingAccountJoinField;
        
        private BillingScheduleSearchBasic billingScheduleJoinField;
        
        private PhoneCallSearchBasic callJoinField;
        
        private CampaignSearchBasic campaignResponseJoinField;
        
        private SupportCaseSearchBasic caseJoinField;
        
        private ContactSearchBasic contactJoinField;
        
        private ContactSearchBasic contactPrimaryJoinField;
        
        private CalendarEventSearchBasic eventJoinField;
        
        private FileSearchBasic fileJoinField;
        
        private FileSearchBasic hostedPageJoinField;
        
        private JobSearchBasic jobJoinField;
        
        private CampaignSearchBasic leadSourceJoinField;
        
        private MessageSearchBasic messagesJoinField;
        
        private MessageSearchBasic messagesFromJoinField;
        
        private MessageSearchBasic messagesToJoinField;
        
        private MseSubsidiarySearchBasic mseSubsidiaryJoinField;
        
        private OpportunitySearchBasic opportunityJoinField;
        
        private OriginatingLeadSearchBasic originatingLeadJoinField;
        
        private CustomerSearchBasic parentCustomerJoinField;
        
        private PartnerSearchBasic partnerJoinField;
        
        private PaymentInstrumentSearchBasic paymentInstrumentJoinField;
        
        private PricingSearchBasic pricingJoinField;
        
        private ItemSearchBasic purchasedItemJoinField;
        
        private ResourceAllocationSearchBasic resourceAllocationJoinField;
        
        private EmployeeSearchBasic salesRepJoinField;
        
        private CustomerSearchBasic subCustomerJoinField;
        
        private TaskSearchBasic taskJoinField;
        
        private EntityTaxRegistrationSearchBasic taxRegistrationJoinField;
        
        private TimeBillSearchBasic timeJoinField;
        
        private CustomerSearchBasic topLevelParentJoinField;
        
        private TransactionSearchBasic transactionJoinField;
        
        private ItemSearchBasic upsellItemJoinField;
        
        private EmployeeSearchBasic userJoinField;
        
        private NoteSearchBasic userNotesJoinField;
        
        private SiteCategorySearchBasic webSiteCategoryJoinField;
        
        private ItemSearchBasic webSiteItemJoinField;
        
        private CustomSearchJoin[] customSearchJoinField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public CustomerSearchBasic basic {
            get {
                return this.basicField;
            }
            set {
                this.basicField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public BillingAccountSearchBasic billingAccountJoin {
            get {
                return this.billingAccountJoinField;
            }
            set {
                this.billingAccountJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public BillingScheduleSearchBasic billingScheduleJoin {
            get {
                return this.billingScheduleJoinField;
            }
            set {
                this.billingScheduleJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public PhoneCallSearchBasic callJoin {
            get {
                return this.callJoinField;
            }
            set {
                this.callJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public CampaignSearchBasic campaignResponseJoin {
            get {
                return this.campaignResponseJoinField;
            }
            set {
                this.campaignResponseJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SupportCaseSearchBasic caseJoin {
            get {
                return this.caseJoinField;
            }
            set {
                this.caseJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ContactSearchBasic contactJoin {
            get {
                return this.contactJoinField;
            }
            set {
                this.contactJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ContactSearchBasic contactPrimaryJoin {
            get {
                return this.contactPrimaryJoinField;
            }
            set {
                this.contactPrimaryJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public CalendarEventSearchBasic eventJoin {
            get {
                return this.eventJoinField;
            }
            set {
                this.eventJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public FileSearchBasic fileJoin {
            get {
                return this.fileJoinField;
            }
            set {
                this.fileJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public FileSearchBasic hostedPageJoin {
            get {
                return this.hostedPageJoinField;
            }
            set {
                this.hostedPageJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public JobSearchBasic jobJoin {
            get {
                return this.jobJoinField;
            }
            set {
                this.jobJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public CampaignSearchBasic leadSourceJoin {
            get {
                return this.leadSourceJoinField;
            }
            set {
                this.leadSourceJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public MessageSearchBasic messagesJoin {
            get {
                return this.messagesJoinField;
            }
            set {
                this.messagesJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public MessageSearchBasic messagesFromJoin {
            get {
                return this.messagesFromJoinField;
            }
            set {
                this.messagesFromJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public MessageSearchBasic messagesToJoin {
            get {
                return this.messagesToJoinField;
            }
            set {
                this.messagesToJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public MseSubsidiarySearchBasic mseSubsidiaryJoin {
            get {
                return this.mseSubsidiaryJoinField;
            }
            set {
                this.mseSubsidiaryJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public OpportunitySearchBasic opportunityJoin {
            get {
                return this.opportunityJoinField;
            }
            set {
                this.opportunityJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public OriginatingLeadSearchBasic originatingLeadJoin {
            get {
                return this.originatingLeadJoinField;
            }
            set {
                this.originatingLeadJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public CustomerSearchBasic parentCustomerJoin {
            get {
                return this.parentCustomerJoinField;
            }
            set {
                this.parentCustomerJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public PartnerSearchBasic partnerJoin {
            get {
                return this.partnerJoinField;
            }
            set {
                this.partnerJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public PaymentInstrumentSearchBasic paymentInstrumentJoin {
            get {
                return this.paymentInstrumentJoinField;
            }
            set {
                this.paymentInstrumentJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public PricingSearchBasic pricingJoin {
            get {
                return this.pricingJoinField;
            }
            set {
                this.pricingJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ItemSearchBasic purchasedItemJoin {
            get {
                return this.purchasedItemJoinField;
            }
            set {
                this.purchasedItemJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ResourceAllocationSearchBasic resourceAllocationJoin {
            get {
                return this.resourceAllocationJoinField;
            }
            set {
                this.resourceAllocationJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public EmployeeSearchBasic salesRepJoin {
            get {
                return this.salesRepJoinField;
            }
            set {
                this.salesRepJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public CustomerSearchBasic subCustomerJoin {
            get {
                return this.subCustomerJoinField;
            }
            set {
                this.subCustomerJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public TaskSearchBasic taskJoin {
            get {
                return this.taskJoinField;
            }
            set {
                this.taskJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public EntityTaxRegistrationSearchBasic taxRegistrationJoin {
            get {
                return this.taxRegistrationJoinField;
            }
            set {
                this.taxRegistrationJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public TimeBillSearchBasic timeJoin {
            get {
                return this.timeJoinField;
            }
            set {
                this.timeJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public CustomerSearchBasic topLevelParentJoin {
            get {
                return this.topLevelParentJoinField;
            }
            set {
                this.topLevelParentJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public TransactionSearchBasic transactionJoin {
            get {
                return this.transactionJoinField;
            }
            set {
                this.transactionJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ItemSearchBasic upsellItemJoin {
            get {
                return this.upsellItemJoinField;
            }
            set {
                this.upsellItemJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public EmployeeSearchBasic userJoin {
            get {
                return this.userJoinField;
            }
            set {
                this.userJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public NoteSearchBasic userNotesJoin {
            get {
                return this.userNotesJoinField;
            }
            set {
                this.userNotesJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SiteCategorySearchBasic webSiteCategoryJoin {
            get {
                return this.webSiteCategoryJoinField;
            }
            set {
                this.webSiteCategoryJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ItemSearchBasic webSiteItemJoin {
            get {
                return this.webSiteItemJoinField;
            }
            set {
                this.webSiteItemJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("customSearchJoin")]
        public CustomSearchJoin[] customSearchJoin {
            get {
                return this.customSearchJoinField;
            }
            set {
                this.customSearchJoinField = value;
            }
        }
    }

    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:relationships_2020_1.lists.webservices.netsuite.com")]
    public class ContactSearchAdvanced : SearchRecord {
        
        private ContactSearch criteriaField;
        
        private ContactSearchRow columnsField;
        
        private string savedSearchIdField;
        
        private string savedSearchScriptIdField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ContactSearch criteria {
            get {
                return this.criteriaField;
            }
            set {
                this.criteriaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ContactSearchRow columns {
            get {
                return this.columnsField;
            }
            set {
                this.columnsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string savedSearchId {
            get {
                return this.savedSearchIdField;
            }
            set {
                this.savedSearchIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string savedSearchScriptId {
            get {
                return this.savedSearchScriptIdField;
            }
            set {
                this.savedSearchScriptIdField = value;
            }
        }
    }
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:relationships_2020_1.lists.webservices.netsuite.com")]
    public class ContactSearch : SearchRecord {
        
        private ContactSearchBasic basicField;
        
        private PhoneCallSearchBasic callJoinField;
        
        private CampaignSearchBasic campaignResponseJoinField;
        
        private SupportCaseSearchBasic caseJoinField;
        
        private CustomerSearchBasic customerJoinField;
        
        private CustomerSearchBasic customerPrimaryJoinField;
        
        private CalendarEventSearchBasic eventJoinField;
        
        private FileSearchBasic fileJoinField;
        
        private JobSearchBasic jobJoinField;
        
        private JobSearchBasic jobPrimaryJoinField;
        
        private MessageSearchBasic messagesJoinField;
        
        private MessageSearchBasic messagesFromJoinField;
        
        private MessageSearchBasic messagesToJoinField;
        
        private OpportunitySearchBasic opportunityJoinField;
        
        private CustomerSearchBasic parentCustomerJoinField;
        
        private JobSearchBasic parentJobJoinField;
        
        private PartnerSearchBasic parentPartnerJoinField;
        
        private VendorSearchBasic parentVendorJoinField;
        
        private PartnerSearchBasic partnerJoinField;
        
        private PartnerSearchBasic partnerPrimaryJoinField;
        
        private ItemSearchBasic purchasedItemJoinField;
        
        private TaskSearchBasic taskJoinField;
        
        private TransactionSearchBasic transactionJoinField;
        
        private ItemSearchBasic upsellItemJoinField;
        
        private EmployeeSearchBasic userJoinField;
        
        private NoteSearchBasic userNotesJoinField;
        
        private VendorSearchBasic vendorJoinField;
        
        private VendorSearchBasic vendorPrimaryJoinField;
        
        private CustomSearchJoin[] customSearchJoinField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ContactSearchBasic basic {
            get {
                return this.basicField;
            }
            set {
                this.basicField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public PhoneCallSearchBasic callJoin {
            get {
                return this.callJoinField;
            }
            set {
                this.callJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public CampaignSearchBasic campaignResponseJoin {
            get {
                return this.campaignResponseJoinField;
            }
            set {
                this.campaignResponseJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SupportCaseSearchBasic caseJoin {
            get {
                return this.caseJoinField;
            }
            set {
                this.caseJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public CustomerSearchBasic customerJoin {
            get {
                return this.customerJoinField;
            }
            set {
                this.customerJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public CustomerSearchBasic customerPrimaryJoin {
            get {
                return this.customerPrimaryJoinField;
            }
            set {
                this.customerPrimaryJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public CalendarEventSearchBasic eventJoin {
            get {
                return this.eventJoinField;
            }
            set {
                this.eventJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public FileSearchBasic fileJoin {
            get {
                return this.fileJoinField;
            }
            set {
                this.fileJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public JobSearchBasic jobJoin {
            get {
                return this.jobJoinField;
            }
            set {
                this.jobJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public JobSearchBasic jobPrimaryJoin {
            get {
                return this.jobPrimaryJoinField;
            }
            set {
                this.jobPrimaryJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public MessageSearchBasic messagesJoin {
            get {
                return this.messagesJoinField;
            }
            set {
                this.messagesJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public MessageSearchBasic messagesFromJoin {
            get {
                return this.messagesFromJoinField;
            }
            set {
                this.messagesFromJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public MessageSearchBasic messagesToJoin {
            get {
                return this.messagesToJoinField;
            }
            set {
                this.messagesToJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public OpportunitySearchBasic opportunityJoin {
            get {
                return this.opportunityJoinField;
            }
            set {
                this.opportunityJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public CustomerSearchBasic parentCustomerJoin {
            get {
                return this.parentCustomerJoinField;
            }
            set {
                this.parentCustomerJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public JobSearchBasic parentJobJoin {
            get {
                return this.parentJobJoinField;
            }
            set {
                this.parentJobJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public PartnerSearchBasic parentPartnerJoin {
            get {
                return this.parentPartnerJoinField;
            }
            set {
                this.parentPartnerJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public VendorSearchBasic parentVendorJoin {
            get {
                return this.parentVendorJoinField;
            }
            set {
                this.parentVendorJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public PartnerSearchBasic partnerJoin {
            get {
                return this.partnerJoinField;
            }
            set {
                this.partnerJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public PartnerSearchBasic partnerPrimaryJoin {
            get {
                return this.partnerPrimaryJoinField;
            }
            set {
                this.partnerPrimaryJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ItemSearchBasic purchasedItemJoin {
            get {
                return this.purchasedItemJoinField;
            }
            set {
                this.purchasedItemJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public TaskSearchBasic taskJoin {
            get {
                return this.taskJoinField;
            }
            set {
                this.taskJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public TransactionSearchBasic transactionJoin {
            get {
                return this.transactionJoinField;
            }
            set {
                this.transactionJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ItemSearchBasic upsellItemJoin {
            get {
                return this.upsellItemJoinField;
            }
            set {
                this.upsellItemJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public EmployeeSearchBasic userJoin {
            get {
                return this.userJoinField;
            }
            set {
                this.userJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public NoteSearchBasic userNotesJoin {
            get {
                return this.userNotesJoinField;
            }
            set {
                this.userNotesJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public VendorSearchBasic vendorJoin {
            get {
                return this.vendorJoinField;
            }
            set {
                this.vendorJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public VendorSearchBasic vendorPrimaryJoin {
            get {
                return this.vendorPrimaryJoinField;
            }
            set {
                this.vendorPrimaryJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("customSearchJoin")]
        public CustomSearchJoin[] customSearchJoin {
            get {
                return this.customSearchJoinField;
            }
            set {
                this.customSearchJoinField = value;
            }
        }
    }
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:support_2020_1.lists.webservices.netsuite.com")]
    public class IssueSearchAdvanced : SearchRecord {
        
        private IssueSearch criteriaField;
        
        private IssueSearchRow columnsField;
        
        private string savedSearchIdField;
        
        private string savedSearchScriptIdField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public IssueSearch criteria {
            get {
                return this.criteriaField;
            }
            set {
                this.criteriaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public IssueSearchRow columns {
            get {
                return this.columnsField;
            }
            set {
                this.columnsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string savedSearchId {
            get {
                return this.savedSearchIdField;
            }
            set {
                this.savedSearchIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string savedSearchScriptId {
            get {
                return this.savedSearchScriptIdField;
            }
            set {
                this.savedSearchScriptIdField = value;
            }
        }
    }
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:support_2020_1.lists.webservices.netsuite.com")]
    public class IssueSearch : SearchRecord {
        
        private IssueSearchBasic basicField;
        
        private SupportCaseSearchBasic caseJoinField;
        
        private EmployeeSearchBasic employeeJoinField;
        
        private FileSearchBasic fileJoinField;
        
        private EntityGroupSearchBasic productTeamJoinField;
        
        private EmployeeSearchBasic userJoinField;
        
        private NoteSearchBasic userNotesJoinField;
        
        private CustomSearchJoin[] customSearchJoinField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public IssueSearchBasic basic {
            get {
                return this.basicField;
            }
            set {
                this.basicField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SupportCaseSearchBasic caseJoin {
            get {
                return this.caseJoinField;
            }
            set {
                this.caseJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public EmployeeSearchBasic employeeJoin {
            get {
                return this.employeeJoinField;
            }
            set {
                this.employeeJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public FileSearchBasic fileJoin {
            get {
                return this.fileJoinField;
            }
            set {
                this.fileJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public EntityGroupSearchBasic productTeamJoin {
            get {
                return this.productTeamJoinField;
            }
            set {
                this.productTeamJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public EmployeeSearchBasic userJoin {
            get {
                return this.userJoinField;
            }
            set {
                this.userJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public NoteSearchBasic userNotesJoin {
            get {
                return this.userNotesJoinField;
            }
            set {
                this.userNotesJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("customSearchJoin")]
        public CustomSearchJoin[] customSearchJoin {
            get {
                return this.customSearchJoinField;
            }
            set {
                this.customSearchJoinField = value;
            }
        }
    }
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:support_2020_1.lists.webservices.netsuite.com")]
    public class TopicSearchAdvanced : SearchRecord {
        
        private TopicSearch criteriaField;
        
        private TopicSearchRow columnsField;
        
        private string savedSearchIdField;
        
        private string savedSearchScriptIdField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public TopicSearch criteria {
            get {
                return this.criteriaField;
            }
            set {
                this.criteriaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public TopicSearchRow columns {
            get {
                return this.columnsField;
            }
            set {
                this.columnsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string savedSearchId {
            get {
                return this.savedSearchIdField;
            }
            set {
                this.savedSearchIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string savedSearchScriptId {
            get {
                return this.savedSearchScriptIdField;
            }
            set {
                this.savedSearchScriptIdField = value;
            }
        }
    }
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:support_2020_1.lists.webservices.netsuite.com")]
    public class TopicSearch : SearchRecord {
        
        private TopicSearchBasic basicField;
        
        private SolutionSearchBasic solutionJoinField;
        
        private EmployeeSearchBasic userJoinField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public TopicSearchBasic basic {
            get {
                return this.basicField;
            }
            set {
                this.basicField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SolutionSearchBasic solutionJoin {
            get {
                return this.solutionJoinField;
            }
            set {
                this.solutionJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public EmployeeSearchBasic userJoin {
            get {
                return this.userJoinField;
            }
            set {
                this.userJoinField = value;
            }
        }
    }
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:support_2020_1.lists.webservices.netsuite.com")]
    public class SolutionSearchAdvanced : SearchRecord {
        
        private SolutionSearch criteriaField;
        
        private SolutionSearchRow columnsField;
        
        private string savedSearchIdField;
        
        private string savedSearchScriptIdField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SolutionSearch criteria {
            get {
                return this.criteriaField;
            }
            set {
                this.criteriaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SolutionSearchRow columns {
            get {
                return this.columnsField;
            }
            set {
                this.columnsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string savedSearchId {
            get {
                return this.savedSearchIdField;
            }
            set {
                this.savedSearchIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string savedSearchScriptId {
            get {
                return this.savedSearchScriptIdField;
            }
            set {
                this.savedSearchScriptIdField = value;
            }
        }
    }
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:support_2020_1.lists.webservices.netsuite.com")]
    public class SolutionSearch : SearchRecord {
        
        private SolutionSearchBasic basicField;
        
        private SupportCaseSearchBasic caseJoinField;
        
        private SolutionSearchBasic relatedSolutionJoinField;
        
        private TopicSearchBasic topicJoinField;
        
        private EmployeeSearchBasic userJoinField;
        
        private NoteSearchBasic userNotesJoinField;
        
        private CustomSearchJoin[] customSearchJoinField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SolutionSearchBasic basic {
            get {
                return this.basicField;
            }
            set {
                this.basicField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SupportCaseSearchBasic caseJoin {
            get {
                return this.caseJoinField;
            }
            set {
                this.caseJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SolutionSearchBasic relatedSolutionJoin {
            get {
                return this.relatedSolutionJoinField;
            }
            set {
                this.relatedSolutionJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public TopicSearchBasic topicJoin {
            get {
                return this.topicJoinField;
            }
            set {
                this.topicJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public EmployeeSearchBasic userJoin {
            get {
                return this.userJoinField;
            }
            set {
                this.userJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public NoteSearchBasic userNotesJoin {
            get {
                return this.userNotesJoinField;
            }
            set {
                this.userNotesJoinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("customSearchJoin")]
        public CustomSearchJoin[] customSearchJoin {
            get {
                return this.customSearchJoinField;
            }
            set {
                this.customSearchJoinField = value;
            }
        }
    }
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:support_2020_1.lists.webservices.netsuite.com")]
    public class SupportCaseSearchAdvanced : SearchRecord {
        
        private SupportCaseSearch criteriaField;
        
        private SupportCaseSearchRow columnsField;
        
        private string savedSearchIdField;
        
        private string savedSearchScriptIdField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SupportCaseSearch criteria {
            get {
                return this.criteriaField;
            }
            set {
                this.criteriaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SupportCaseSearchRow columns {
            get {
                return this.columnsField;
            }
            set {
                this.columnsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string savedSearchId {
            get {
                return this.savedSearchIdField;
            }
            set {
                this.savedSearchIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string savedSearchScriptId {
            get {
                return this.savedSearchScriptIdField;
            }
            set {
                this.savedSearchScriptIdField = value;
            }
        }
    }
}
