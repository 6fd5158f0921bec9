using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Serialization;


namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1
{

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThrough]
    [XmlType(Namespace="urn:customers_2020_1.transactions.webservices.netsuite.com")]
    public class ChargeSearchAdvanced : SearchRecord
    {
        private ChargeSearch criteriaField;

        private ChargeSearchRow columnsField;

        private string savedSearchIdField;

        private string savedSearchScriptIdField;

        [XmlElement()]
        public ChargeSearch criteria
        {
            get
            {
                return this.criteriaField;
            }
            set
            {
                this.criteriaField = value;
            }
        }

        [XmlElement()]
        public ChargeSearchRow columns
        {
            get
            {
                return this.columnsField;
            }
            set
            {
                this.columnsField = value;
            }
        }

        [XmlAttribute()]
        public string savedSearchId
        {
            get
            {
                return this.savedSearchIdField;
            }
            set
            {
                this.savedSearchIdField = value;
            }
        }

        [XmlAttribute()]
        public string savedSearchScriptId
        {
            get
            {
                return this.savedSearchScriptIdField;
            }
            set
            {
                this.savedSearchScriptIdField = value;
            }
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThrough]
    [XmlType(Namespace="urn:supplychain_2020_1.lists.webservices.netsuite.com")]
    public class ManufacturingOperationTaskSearchAdvanced : SearchRecord
    {
        private ManufacturingOperationTaskSearch criteriaField;

        private ManufacturingOperationTaskSearchRow columnsField;

        private string savedSearchIdField;

        private string savedSearchScriptIdField;

        [XmlElement()]
        public ManufacturingOperationTaskSearch criteria
        {
            get
            {
                return this.criteriaField;
            }
            set
            {
                this.criteriaField = value;
            }
        }

        [XmlElement()]
        public ManufacturingOperationTaskSearchRow columns
        {
            get
            {
                return this.columnsField;
            }
            set
            {
                this.columnsField = value;
            }
        }

        [XmlAttribute()]
        public string savedSearchId
        {
            get
            {
                return this.savedSearchIdField;
            }
            set
            {
                this.savedSearchIdField = value;
            }
        }

        [XmlAttribute()]
        public string savedSearchScriptId
        {
            get
            {
                return this.savedSearchScriptIdField;
            }
            set
            {
                this.savedSearchScriptIdField = value;
            }
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThrough]
    [XmlType(Namespace="urn:supplychain_2020_1.lists.webservices.netsuite.com")]
    public class ManufacturingRoutingSearchAdvanced : SearchRecord
    {
        private ManufacturingRoutingSearch criteriaField;

        private ManufacturingRoutingSearchRow columnsField;

        private string savedSearchIdField;

        private string savedSearchScriptIdField;

        [XmlElement()]
        public ManufacturingRoutingSearch criteria
        {
            get
            {
                return this.criteriaField;
            }
            set
            {
                this.criteriaField = value;
            }
        }

        [XmlElement()]
        public ManufacturingRoutingSearchRow columns
        {
            get
            {
                return this.columnsField;
            }
            set
            {
                this.columnsField = value;
            }
        }

        [XmlAttribute()]
        public string savedSearchId
        {
            get
            {
                return this.savedSearchIdField;
            }
            set
            {
                this.savedSearchIdField = value;
            }
        }

        [XmlAttribute()]
        public string savedSearchScriptId
        {
            get
            {
                return this.savedSearchScriptIdField;
            }
            set
            {
                this.savedSearchScriptIdField = value;
            }
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThrough]
    [XmlType(Namespace="urn:supplychain_2020_1.lists.webservices.netsuite.com")]
    public class ManufacturingRoutingSearch : SearchRecord
    {
        private ManufacturingRoutingSearchBasic basicField;

        private ItemSearchBasic itemJoinField;

        private LocationSearchBasic locationJoinField;

        private ManufacturingCostTemplateSearchBasic manufacturingCostTemplateJoinField;

        private EntityGroupSearchBasic manufacturingWorkCenterJoinField;

        private EmployeeSearchBasic userJoinField;

        private CustomSearchJoin[] customSearchJoinField;

        [XmlElement()]
        public ManufacturingRoutingSearchBasic basic
        {
            get
            {
                return this.basicField;
            }
            set
            {
                this.basicField = value;
            }
        }

        [XmlElement()]
        public ItemSearchBasic itemJoin
        {
            get
            {
                return this.itemJoinField;
            }
            set
            {
                this.itemJoinField = value;
            }
        }

        [XmlElement()]
        public LocationSearchBasic locationJoin
        {
            get
            {
                return this.locationJoinField;
            }
            set
            {
                this.locationJoinField = value;
            }
        }

        [XmlElement()]
        public ManufacturingCostTemplateSearchBasic manufacturingCostTemplateJoin
        {
            get
            {
                return this.manufacturingCostTemplateJoinField;
            }
            set
            {
                this.manufacturingCostTemplateJoinField = value;
            }
        }

        [XmlElement()]
        public EntityGroupSearchBasic manufacturingWorkCenterJoin
        {
            get
            {
                return this.manufacturingWorkCenterJoinField;
            }
            set
            {
                this.manufacturingWorkCenterJoinField = value;
            }
        }

        [XmlElement()]
        public EmployeeSearchBasic userJoin
        {
            get
            {
                return this.userJoinField;
            }
            set
            {
                this.userJoinField = value;
            }
        }

        [XmlElement("customSearchJoin")]
        public CustomSearchJoin[] customSearchJoin
        {
            get
            {
                return this.customSearchJoinField;
            }
            set
            {
                this.customSearchJoinField = value;
            }
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThrough]
    [XmlType(Namespace="urn:supplychain_2020_1.lists.webservices.netsuite.com")]
    public class ManufacturingCostTemplateSearchAdvanced : SearchRecord
    {
        private ManufacturingCostTemplateSearch criteriaField;

        private ManufacturingCostTemplateSearchRow columnsField;

        private string savedSearchIdField;

        private string savedSearchScriptIdField;

        [XmlElement()]
        public ManufacturingCostTemplateSearch criteria
        {
            get
            {
                return this.criteriaField;
            }
            set
            {
                this.criteriaField = value;
            }
        }

        [XmlElement()]
        public ManufacturingCostTemplateSearchRow columns
        {
            get
            {
                return this.columnsField;
            }
            set
            {
                this.columnsField = value;
            }
        }

        [XmlAttribute()]
        public string savedSearchId
        {
            get
            {
                return this.savedSearchIdField;
            }
            set
            {
                this.savedSearchIdField = value;
            }
        }

        [XmlAttribute()]
        public string savedSearchScriptId
        {
            get
            {
                return this.savedSearchScriptIdField;
            }
            set
            {
                this.savedSearchScriptIdField = value;
            }
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThrough]
    [XmlType(Namespace="urn:supplychain_2020_1.lists.webservices.netsuite.com")]
    public class ManufacturingCostTemplateSearch : SearchRecord
    {
        private ManufacturingCostTemplateSearchBasic basicField;

        private ItemSearchBasic itemJoinField;

        private EmployeeSearchBasic userJoinField;

        private CustomSearchJoin[] customSearchJoinField;

        [XmlElement()]
        public ManufacturingCostTemplateSearchBasic basic
        {
            get
            {
                return this.basicField;
            }
            set
            {
                this.basicField = value;
            }
        }

        [XmlElement()]
        public ItemSearchBasic itemJoin
        {
            get
            {
                return this.itemJoinField;
            }
            set
            {
                this.itemJoinField = value;
            }
        }

        [XmlElement()]
        public EmployeeSearchBasic userJoin
        {
            get
            {
                return this.userJoinField;
            }
            set
            {
                this.userJoinField = value;
            }
        }

        [XmlElement("customSearchJoin")]
        public CustomSearchJoin[] customSearchJoin
        {
            get
            {
                return this.customSearchJoinField;
            }
            set
            {
                this.customSearchJoinField = value;
            }
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThrough]
    [XmlType(Namespace="urn:customization_2020_1.setup.webservices.netsuite.com")]
    public class CustomListSearchAdvanced : SearchRecord
    {
        private CustomListSearch criteriaField;

        private CustomListSearchRow columnsField;

        private string savedSearchIdField;

        private string savedSearchScriptIdField;

        [XmlElement()]
        public CustomListSearch criteria
        {
            get
            {
                return this.criteriaField;
            }
            set
            {
                this.criteriaField = value;
            }
        }

        [XmlElement()]
        public CustomListSearchRow columns
        {
            get
            {
                return this.columnsField;
            }
            set
            {
                this.columnsField = value;
            }
        }

        [XmlAttribute()]
        public string savedSearchId
        {
            get
            {
                return this.savedSearchIdField;
            }
            set
            {
                this.savedSearchIdField = value;
            }
        }

        [XmlAttribute()]
        public string savedSearchScriptId
        {
            get
            {
                return this.savedSearchScriptIdField;
            }
            set
            {
                this.savedSearchScriptIdField = value;
            }
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThrough]
    [XmlType(Namespace="urn:customization_2020_1.setup.webservices.netsuite.com")]
    public class CustomListSearch : SearchRecord
    {
        private CustomListSearchBasic basicField;

        private EmployeeSearchBasic userJoinField;

        [XmlElement()]
        public CustomListSearchBasic basic
        {
            get
            {
                return this.basicField;
            }
            set
            {
                this.basicField = value;
            }
        }

        [XmlElement()]
        public EmployeeSearchBasic userJoin
        {
            get
            {
                return this.userJoinField;
            }
            set
            {
                this.userJoinField = value;
            }
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThrough]
    [XmlType(Namespace="urn:customization_2020_1.setup.webservices.netsuite.com")]
    public class CustomRecordSearchAdvanced : SearchRecord
    {
        private CustomRecordSearch criteriaField;

        private CustomRecordSearchRow columnsField;

        private string savedSearchIdField;

        private string savedSearchScriptIdField;

        [XmlElement()]
        public CustomRecordSearch criteria
        {
            get
            {
                return this.criteriaField;
            }
            set
            {
                this.criteriaField = value;
            }
        }

        [XmlElement()]
        public CustomRecordSearchRow columns
        {
            get
            {
                return this.columnsField;
            }
            set
            {
                this.columnsField = value;
            }
        }

        [XmlAttribute()]
        public string savedSearchId
        {
            get
            {
                return this.savedSearchIdField;
            }
            set
            {
                this.savedSearchIdField = value;
            }
        }

        [XmlAttribute()]
        public string savedSearchScriptId
        {
            get
            {
                return this.savedSearchScriptIdField;
            }
            set
            {
                this.savedSearchScriptIdField = value;
            }
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThrough]
    [XmlType(Namespace="urn:customization_2020_1.setup.webservices.netsuite.com")]
    public class CustomRecordSearch : SearchRecord
    {
        private CustomRecordSearchBasic basicField;

        private FileSearchBasic fileJoinField;

        private MessageSearchBasic messagesJoinField;

        private EmployeeSearchBasic ownerJoinField;

        private EmployeeSearchBasic userJoinField;

        private NoteSearchBasic userNotesJoinField;

        private CustomSearchJoin[] customSearchJoinField;

        [XmlElement()]
        public CustomRecordSearchBasic basic
        {
            get
            {
                return this.basicField;
            }
            set
            {
                this.basicField = value;
            }
        }

        [XmlElement()]
        public FileSearchBasic fileJoin
        {
            get
            {
                return this.fileJoinField;
            }
            set
            {
                this.fileJoinField = value;
            }
        }

        [XmlElement()]
        public MessageSearchBasic messagesJoin
        {
            get
            {
                return this.messagesJoinField;
            }
            set
            {
                this.messagesJoinField = value;
            }
        }

        [XmlElement()]
        public EmployeeSearchBasic ownerJoin
        {
            get
            {
                return this.ownerJoinField;
            }
            set
            {
                this.ownerJoinField = value;
            }
        }

        [XmlElement()]
        public EmployeeSearchBasic userJoin
        {
            get
            {
                return this.userJoinField;
            }
            set
            {
                this.userJoinField = value;
            }
        }

        [XmlElement()]
        public NoteSearchBasic userNotesJoin
        {
            get
            {
                return this.userNotesJoinField;
            }
            set
            {
                this.userNotesJoinField = value;
            }
        }

        [XmlElement("customSearchJoin")]
        public CustomSearchJoin[] customSearchJoin
        {
            get
            {
                return this.customSearchJoinField;
            }
            set
            {
                this.customSearchJoinField = value;
            }
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [MessageContract(WrapperName="search", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    [DebuggerStepThrough]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public class searchRequest
    {
        [MessageHeader(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeader(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public TokenPassport tokenPassport;

        [MessageHeader(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeader(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;

        [MessageHeader(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public SearchPreferences searchPreferences;

        [MessageBodyMember(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public SearchRecord searchRecord;

        public searchRequest()
        {
        }

        public searchRequest(Passport passport, TokenPassport tokenPassport, ApplicationInfo applicationInfo, PartnerInfo partnerInfo, SearchPreferences searchPreferences, SearchRecord searchRecord)
        {
            this.passport = passport;
            this.tokenPassport = tokenPassport;
            this.applicationInfo = applicationInfo;
            this.partnerInfo = partnerInfo;
            this.searchPreferences = searchPreferences;
            this.searchRecord = searchRecord;
        }
    }

    [GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [MessageContract(WrapperName="searchResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    [DebuggerStepThrough]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public class searchResponse
    {
        [MessageHeader(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public DocumentInfo documentInfo;

        [XmlElement(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
        [MessageBodyMember(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
        public SearchResult searchResult;

        public searchResponse()
        {
        }

        public searchResponse(DocumentInfo documentInfo, SearchResult searchResult)
        {
            this.documentInfo = documentInfo;
            this.searchResult = searchResult;
        }
    }
}
