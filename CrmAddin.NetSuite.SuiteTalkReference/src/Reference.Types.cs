namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    using System.ServiceModel;
    using System.Xml.Serialization;
    public partial class Account : Record { }
    public partial class AccountingPeriod : Record { }
    public partial class AccountingPeriodSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class AccountingPeriodSearchRowBasic : SearchRowBasic { }
    public partial class AccountingTransactionSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class AccountingTransactionSearchRowBasic : SearchRowBasic { }
    public partial class AccountSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class AccountSearchRowBasic : SearchRowBasic { }

    [MessageContractAttribute(WrapperName="add", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class addRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public TokenPassport tokenPassport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Preferences preferences;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public Record record;
    }

    [MessageContractAttribute(WrapperName="addResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class addResponse { }

    public partial class Address : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class AddressSearchBasic : SearchRecordBasic { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class AddressSearchRowBasic : SearchRowBasic { }
    public partial class AdvInterCompanyJournalEntry : Record { }
    public partial class AlcoholRecipientType { }
    [XmlTypeAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")] public partial class ApplicationInfo { }
    public partial class AssemblyBuild : Record { }
    public partial class AssemblyItem : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class AssemblyItemBomSearchRowBasic : SearchRowBasic { }
    public partial class AssemblyUnbuild : Record { }
    [XmlTypeAttribute(Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")] public partial class AsyncFault { }

    [MessageContractAttribute(WrapperName="asyncSearchResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class asyncSearchResponse { }

    public partial class AsyncStatusType { }
    public partial class AttachReference { }

    [MessageContractAttribute(WrapperName="attach", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class attachRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public TokenPassport tokenPassport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Preferences preferences;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public AttachReference attachReference;
    }

    [MessageContractAttribute(WrapperName="attachResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class attachResponse { }

    [XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")] public partial class BaseRef { }
    public partial class BillingAccount : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class BillingAccountSearchBasic : SearchRecordBasic { }
    public partial class BillingAccountSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class BillingAccountSearchRowBasic : SearchRowBasic { }
    public partial class BillingSchedule : Record { }
    public partial class BillingScheduleSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class BillingScheduleSearchRowBasic : SearchRowBasic { }
    public partial class Bin : Record { }
    public partial class BinSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class BinSearchRowBasic : SearchRowBasic { }
    public partial class BinTransfer : Record { }
    public partial class BinWorksheet : Record { }
    public partial class Bom : Record { }
    public partial class BomRevision : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class BomRevisionComponentSearchRowBasic : SearchRowBasic { }
    public partial class BomRevisionSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class BomRevisionSearchRowBasic : SearchRowBasic { }
    public partial class BomSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class BomSearchRowBasic : SearchRowBasic { }
    public partial class BooleanCustomFieldRef : CustomFieldRef { }
    public partial class Budget : Record { }
    public partial class BudgetCategory : Record { }
    public partial class BudgetExchangeRateFilter { }
    public partial class BudgetSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class BudgetSearchRowBasic : SearchRowBasic { }
    public partial class CalendarEvent : Record { }
    public partial class CalendarEventAttendeeResponse { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class CalendarEventSearchBasic : SearchRecordBasic { }
    public partial class CalendarEventSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class CalendarEventSearchRowBasic : SearchRowBasic { }
    public partial class Campaign : Record { }
    public partial class CampaignAudience : Record { }
    public partial class CampaignCategory : Record { }
    public partial class CampaignChannel : Record { }
    public partial class CampaignFamily : Record { }
    public partial class CampaignOffer : Record { }
    public partial class CampaignResponse : Record { }
    public partial class CampaignSearchEngine : Record { }
    public partial class CampaignSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class CampaignSearchRowBasic : SearchRowBasic { }
    public partial class CampaignSubscription : Record { }
    public partial class CampaignVertical : Record { }
    public partial class CashRefund : Record { }
    public partial class CashSale : Record { }
    public partial class ChangeEmail { }

    [MessageContractAttribute(WrapperName="changeEmail", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class changeEmailRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public ChangeEmail changeEmail;
    }

    [MessageContractAttribute(WrapperName="changeEmailResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class changeEmailResponse { }

    public partial class ChangePassword { }

    [MessageContractAttribute(WrapperName="changePassword", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class changePasswordRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public ChangePassword changePassword;
    }

    [MessageContractAttribute(WrapperName="changePasswordResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class changePasswordResponse { }

    public partial class Charge : Record { }
    public partial class ChargeSearch : SearchRecord { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ChargeSearchBasic : SearchRecordBasic { }
    public partial class ChargeSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ChargeSearchRowBasic : SearchRowBasic { }
    public partial class Check : Record { }

    [MessageContractAttribute(WrapperName="checkAsyncStatus", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class checkAsyncStatusRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public TokenPassport tokenPassport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Preferences preferences;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public string jobId;
    }

    [MessageContractAttribute(WrapperName="checkAsyncStatusResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class checkAsyncStatusResponse { }

    public partial class Classification : Record { }
    public partial class ClassificationSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ClassificationSearchRowBasic : SearchRowBasic { }
    public partial class ConsolidatedExchangeRate : Record { }
    public partial class ConsolidatedExchangeRateSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ConsolidatedExchangeRateSearchRowBasic : SearchRowBasic { }
    [XmlTypeAttribute(Namespace="urn:relationships_2020_1.lists.webservices.netsuite.com")] public partial class Contact : Record { }
    public partial class ContactCategory : Record { }
    public partial class ContactCategorySearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ContactCategorySearchRowBasic : SearchRowBasic { }
    public partial class ContactRole : Record { }
    public partial class ContactRoleSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ContactRoleSearchRowBasic : SearchRowBasic { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ContactSearchBasic : SearchRecordBasic { }
    [XmlTypeAttribute(Namespace="urn:relationships_2020_1.lists.webservices.netsuite.com")] public partial class ContactSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ContactSearchRowBasic : SearchRowBasic { }
    public partial class CostCategory : Record { }
    public partial class CostCategorySearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class CostCategorySearchRowBasic : SearchRowBasic { }
    public partial class Country { }
    public partial class CouponCode : Record { }
    public partial class CouponCodeSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class CouponCodeSearchRowBasic : SearchRowBasic { }
    public partial class CreditMemo : Record { }
    public partial class CrmCustomField : Record { }
    public partial class Currency : Record { }
    public partial class CurrencyRateFilter { }
    public partial class CurrencyRateSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class CurrencyRateSearchRowBasic : SearchRowBasic { }
    [XmlTypeAttribute(Namespace="urn:relationships_2020_1.lists.webservices.netsuite.com")] public partial class Customer : Record { }
    public partial class CustomerCategory : Record { }
    public partial class CustomerCategorySearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class CustomerCategorySearchRowBasic : SearchRowBasic { }
    public partial class CustomerDeposit : Record { }
    public partial class CustomerMessage : Record { }
    public partial class CustomerMessageSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class CustomerMessageSearchRowBasic : SearchRowBasic { }
    public partial class CustomerPayment : Record { }
    public partial class CustomerRefund : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class CustomerSearchBasic : SearchRecordBasic { }
    [XmlTypeAttribute(Namespace="urn:relationships_2020_1.lists.webservices.netsuite.com")] public partial class CustomerSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class CustomerSearchRowBasic : SearchRowBasic { }
    public partial class CustomerStatus : Record { }
    public partial class CustomerStatusSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class CustomerStatusSearchRowBasic : SearchRowBasic { }
    public partial class CustomerSubsidiaryRelationship : Record { }
    public partial class CustomerSubsidiaryRelationshipSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class CustomerSubsidiaryRelationshipSearchRowBasic : SearchRowBasic { }
    public partial class CustomFieldType : Record { }
    public partial class CustomizationType { }
    public partial class CustomList : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class CustomListSearchBasic : SearchRecordBasic { }
    public partial class CustomListSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class CustomListSearchRowBasic : SearchRowBasic { }
    public partial class CustomPurchase : Record { }
    public partial class CustomRecord : Record { }
    public partial class CustomRecordCustomField : Record { }
    public partial class CustomRecordSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class CustomRecordSearchRowBasic : SearchRowBasic { }
    public partial class CustomRecordType : Record { }
    public partial class CustomSale : Record { }
    [XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")] public partial class CustomSearchJoin { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class CustomSearchRowBasic : SearchRowBasic { }
    public partial class CustomSegment : Record { }
    public partial class CustomTransaction : Record { }

    [MessageContractAttribute(WrapperName="delete", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class deleteRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public TokenPassport tokenPassport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Preferences preferences;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public BaseRef baseRef;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=1)]
        public DeletionReason deletionReason;
    }

    [MessageContractAttribute(WrapperName="deleteResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class deleteResponse { }

    [XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")] public partial class DeletionReason { }
    public partial class Department : Record { }
    public partial class DepartmentSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class DepartmentSearchRowBasic : SearchRowBasic { }
    public partial class Deposit : Record { }
    public partial class DepositApplication : Record { }
    public partial class DescriptionItem : Record { }
    public partial class DetachReference { }

    [MessageContractAttribute(WrapperName="detach", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class detachRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public TokenPassport tokenPassport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Preferences preferences;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public DetachReference detachReference;
    }

    [MessageContractAttribute(WrapperName="detachResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class detachResponse { }

    public partial class DiscountItem : Record { }
    [XmlTypeAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")] public partial class DocumentInfo { }
    public partial class DoubleCustomFieldRef : CustomFieldRef { }
    public partial class DownloadItem : Record { }
    public partial class Employee : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class EmployeeSearchBasic : SearchRecordBasic { }
    public partial class EmployeeSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class EmployeeSearchRowBasic : SearchRowBasic { }
    public partial class EntityCustomField : Record { }
    public partial class EntityGroup : Record { }
    public partial class EntityGroupSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class EntityGroupSearchRowBasic : SearchRowBasic { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class EntitySearchBasic : SearchRecordBasic { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class EntitySearchRowBasic : SearchRowBasic { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class EntityTaxRegistrationSearchRowBasic : SearchRowBasic { }
    public partial class Estimate : Record { }
    [XmlTypeAttribute(Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")] public partial class ExceededConcurrentRequestLimitFault { }
    [XmlTypeAttribute(Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")] public partial class ExceededRecordCountFault { }
    [XmlTypeAttribute(Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")] public partial class ExceededRequestLimitFault { }
    [XmlTypeAttribute(Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")] public partial class ExceededRequestSizeFault { }
    [XmlTypeAttribute(Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")] public partial class ExceededUsageLimitFault { }
    public partial class ExpenseCategory : Record { }
    public partial class ExpenseCategorySearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ExpenseCategorySearchRowBasic : SearchRowBasic { }
    public partial class ExpenseReport : Record { }
    public partial class FairValuePrice : Record { }
    public partial class FairValuePriceSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class FairValuePriceSearchRowBasic : SearchRowBasic { }
    public partial class File : Record { }
    public partial class FileSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class FileSearchRowBasic : SearchRowBasic { }
    public partial class Folder : Record { }
    public partial class FolderSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class FolderSearchRowBasic : SearchRowBasic { }
    public partial class GeneralToken : Record { }

    [MessageContractAttribute(WrapperName="getAccountGovernanceInfo", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getAccountGovernanceInfoRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public TokenPassport tokenPassport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;
    }

    [MessageContractAttribute(WrapperName="getAccountGovernanceInfoResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getAccountGovernanceInfoResponse { }

    public partial class GetAllRecordType { }

    [MessageContractAttribute(WrapperName="getAll", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getAllRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public TokenPassport tokenPassport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Preferences preferences;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public GetAllRecord record;
    }

    [MessageContractAttribute(WrapperName="getAllResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getAllResponse { }


    [MessageContractAttribute(WrapperName="getAsyncResult", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getAsyncResultRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public TokenPassport tokenPassport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Preferences preferences;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public string jobId;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=1)]
        public int pageIndex;
    }

    [MessageContractAttribute(WrapperName="getAsyncResultResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getAsyncResultResponse { }


    [MessageContractAttribute(WrapperName="getBudgetExchangeRate", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getBudgetExchangeRateRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public TokenPassport tokenPassport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Preferences preferences;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public BudgetExchangeRateFilter budgetExchangeRateFilter;
    }

    [MessageContractAttribute(WrapperName="getBudgetExchangeRateResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getBudgetExchangeRateResponse { }


    [MessageContractAttribute(WrapperName="getCurrencyRate", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getCurrencyRateRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public TokenPassport tokenPassport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Preferences preferences;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public CurrencyRateFilter currencyRateFilter;
    }

    [MessageContractAttribute(WrapperName="getCurrencyRateResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getCurrencyRateResponse { }


    [MessageContractAttribute(WrapperName="getCustomizationId", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getCustomizationIdRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public TokenPassport tokenPassport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Preferences preferences;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public CustomizationType customizationType;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=1)]
        public bool includeInactives;
    }

    [MessageContractAttribute(WrapperName="getCustomizationIdResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getCustomizationIdResponse { }


    [MessageContractAttribute(WrapperName="getDataCenterUrls", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getDataCenterUrlsRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public TokenPassport tokenPassport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Preferences preferences;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public string account;
    }

    [MessageContractAttribute(WrapperName="getDataCenterUrlsResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getDataCenterUrlsResponse { }

    public partial class GetDeletedFilter { }

    [MessageContractAttribute(WrapperName="getDeleted", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getDeletedRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public TokenPassport tokenPassport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Preferences preferences;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public GetDeletedFilter getDeletedFilter;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=1)]
        public int pageIndex;
    }

    [MessageContractAttribute(WrapperName="getDeletedResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getDeletedResponse { }


    [MessageContractAttribute(WrapperName="getIntegrationGovernanceInfo", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getIntegrationGovernanceInfoRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public TokenPassport tokenPassport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;
    }

    [MessageContractAttribute(WrapperName="getIntegrationGovernanceInfoResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getIntegrationGovernanceInfoResponse { }


    [MessageContractAttribute(WrapperName="getItemAvailability", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getItemAvailabilityRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public TokenPassport tokenPassport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Preferences preferences;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public ItemAvailabilityFilter itemAvailabilityFilter;
    }

    [MessageContractAttribute(WrapperName="getItemAvailabilityResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getItemAvailabilityResponse { }


    [MessageContractAttribute(WrapperName="getPostingTransactionSummary", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getPostingTransactionSummaryRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public TokenPassport tokenPassport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Preferences preferences;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public PostingTransactionSummaryField fields;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=1)]
        public PostingTransactionSummaryFilter filters;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=2)]
        public int pageIndex;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=3)]
        public string operationId;
    }

    [MessageContractAttribute(WrapperName="getPostingTransactionSummaryResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getPostingTransactionSummaryResponse { }

    public partial class GetSavedSearchRecord { }

    [MessageContractAttribute(WrapperName="getSavedSearch", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getSavedSearchRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public TokenPassport tokenPassport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Preferences preferences;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public GetSavedSearchRecord record;
    }

    [MessageContractAttribute(WrapperName="getSavedSearchResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getSavedSearchResponse { }

    public partial class GetSelectValueFieldDescription { }

    [MessageContractAttribute(WrapperName="getSelectValue", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getSelectValueRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public TokenPassport tokenPassport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Preferences preferences;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public GetSelectValueFieldDescription fieldDescription;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=1)]
        public int pageIndex;
    }

    [MessageContractAttribute(WrapperName="getSelectValueResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getSelectValueResponse { }


    [MessageContractAttribute(WrapperName="getServerTime", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getServerTimeRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public TokenPassport tokenPassport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;
    }

    [MessageContractAttribute(WrapperName="getServerTimeResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getServerTimeResponse { }

    public partial class GiftCertificate : Record { }
    public partial class GiftCertificateItem : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class GiftCertificateSearchBasic : SearchRecordBasic { }
    public partial class GiftCertificateSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class GiftCertificateSearchRowBasic : SearchRowBasic { }
    public partial class GlobalAccountMapping : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class GlobalAccountMappingSearchBasic : SearchRecordBasic { }
    public partial class GlobalAccountMappingSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class GlobalAccountMappingSearchRowBasic : SearchRowBasic { }
    public partial class HcmJob : Record { }
    public partial class HcmJobSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class HcmJobSearchRowBasic : SearchRowBasic { }
    public partial class InboundShipment : Record { }
    public partial class InboundShipmentSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class InboundShipmentSearchRowBasic : SearchRowBasic { }

    [MessageContractAttribute(WrapperName="initializeList", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class initializeListRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public TokenPassport tokenPassport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Preferences preferences;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public InitializeRecord[] initializeRecord;
    }

    [MessageContractAttribute(WrapperName="initializeListResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class initializeListResponse { }

    [XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")] public partial class InitializeRecord { }

    [MessageContractAttribute(WrapperName="initialize", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class initializeRequest {
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Passport passport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public TokenPassport tokenPassport;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public ApplicationInfo applicationInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public PartnerInfo partnerInfo;

        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Preferences preferences;

        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public InitializeRecord initializeRecord;
    }

    [MessageContractAttribute(WrapperName="initializeResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class initializeResponse { }

    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class InstallmentSearchRowBasic : SearchRowBasic { }
    [XmlTypeAttribute(Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")] public partial class InsufficientPermissionFault { }
    public partial class InterCompanyJournalEntry : Record { }
    public partial class InterCompanyTransferOrder : Record { }
    [XmlTypeAttribute(Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")] public partial class InvalidAccountFault { }
    [XmlTypeAttribute(Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")] public partial class InvalidCredentialsFault { }
    [XmlTypeAttribute(Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")] public partial class InvalidSessionFault { }
    [XmlTypeAttribute(Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")] public partial class InvalidVersionFault { }
    public partial class InventoryAdjustment : Record { }
    public partial class InventoryCostRevaluation : Record { }
    public partial class InventoryDetail : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class InventoryDetailSearchBasic : SearchRecordBasic { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class InventoryDetailSearchRowBasic : SearchRowBasic { }
    public partial class InventoryItem : Record { }
    public partial class InventoryNumber : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class InventoryNumberBinSearchBasic : SearchRecordBasic { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class InventoryNumberBinSearchRowBasic : SearchRowBasic { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class InventoryNumberSearchBasic : SearchRecordBasic { }
    public partial class InventoryNumberSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class InventoryNumberSearchRowBasic : SearchRowBasic { }
    public partial class InventoryTransfer : Record { }
    public partial class Invoice : Record { }
    [XmlTypeAttribute(Namespace="urn:support_2020_1.lists.webservices.netsuite.com")] public partial class Issue : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class IssueSearchBasic : SearchRecordBasic { }
    [XmlTypeAttribute(Namespace="urn:support_2020_1.lists.webservices.netsuite.com")] public partial class IssueSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class IssueSearchRowBasic : SearchRowBasic { }
    public partial class ItemAccountMapping : Record { }
    public partial class ItemAccountMappingSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ItemAccountMappingSearchRowBasic : SearchRowBasic { }
    public partial class ItemAvailabilityFilter { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ItemBinNumberSearchBasic : SearchRecordBasic { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ItemBinNumberSearchRowBasic : SearchRowBasic { }
    public partial class ItemCustomField : Record { }
    [XmlTypeAttribute(Namespace="urn:demandplanning_2020_1.transactions.webservices.netsuite.com")] public partial class ItemDemandPlan : Record { }
    [XmlTypeAttribute(Namespace="urn:demandplanning_2020_1.transactions.webservices.netsuite.com")] public partial class ItemDemandPlanSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ItemDemandPlanSearchRowBasic : SearchRowBasic { }
    public partial class ItemFulfillment : Record { }
    public partial class ItemFulfillmentPackage { }
    public partial class ItemFulfillmentPackageFedExAdmPackageTypeFedEx { }
    public partial class ItemFulfillmentPackageFedExCodFreightTypeFedEx { }
    public partial class ItemFulfillmentPackageFedExCodMethodFedEx { }
    public partial class ItemFulfillmentPackageFedExDeliveryConfFedEx { }
    public partial class ItemFulfillmentPackageFedExPackagingFedEx { }
    public partial class ItemFulfillmentPackageFedExPriorityAlertTypeFedEx { }
    public partial class ItemFulfillmentPackageFedExSignatureOptionsFedEx { }
    public partial class ItemFulfillmentPackageUpsCodMethodUps { }
    public partial class ItemFulfillmentPackageUpsDeliveryConfUps { }
    public partial class ItemFulfillmentPackageUpsPackagingUps { }
    public partial class ItemFulfillmentPackageUspsDeliveryConfUsps { }
    public partial class ItemFulfillmentPackageUspsPackagingUsps { }
    public partial class ItemGroup : Record { }
    public partial class ItemNumberCustomField : Record { }
    public partial class ItemOptionCustomField : Record { }
    public partial class ItemReceipt : Record { }
    public partial class ItemRevision : Record { }
    public partial class ItemRevisionSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ItemRevisionSearchRowBasic : SearchRowBasic { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ItemSearchBasic : SearchRecordBasic { }
    public partial class ItemSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ItemSearchRowBasic : SearchRowBasic { }
    [XmlTypeAttribute(Namespace="urn:demandplanning_2020_1.transactions.webservices.netsuite.com")] public partial class ItemSupplyPlan : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ItemSupplyPlanSearchBasic : SearchRecordBasic { }
    [XmlTypeAttribute(Namespace="urn:demandplanning_2020_1.transactions.webservices.netsuite.com")] public partial class ItemSupplyPlanSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ItemSupplyPlanSearchRowBasic : SearchRowBasic { }
    public partial class Job : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class JobSearchBasic : SearchRecordBasic { }
    public partial class JobSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class JobSearchRowBasic : SearchRowBasic { }
    public partial class JobStatus : Record { }
    public partial class JobStatusSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class JobStatusSearchRowBasic : SearchRowBasic { }
    public partial class JobType : Record { }
    public partial class JobTypeSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class JobTypeSearchRowBasic : SearchRowBasic { }
    public partial class JournalEntry : Record { }
    public partial class KitItem : Record { }
    public partial class LandedCost : Record { }
    public partial class LeadSource : Record { }
    public partial class Location : Record { }
    public partial class LocationSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class LocationSearchRowBasic : SearchRowBasic { }
    public partial class LongCustomFieldRef : CustomFieldRef { }
    public partial class LotNumberedAssemblyItem : Record { }
    public partial class LotNumberedInventoryItem : Record { }
    public partial class ManufacturingCostTemplate : Record { }
    public partial class ManufacturingCostTemplateSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ManufacturingCostTemplateSearchRowBasic : SearchRowBasic { }
    public partial class ManufacturingOperationTask : Record { }
    public partial class ManufacturingOperationTaskSearch : SearchRecord { }
    public partial class ManufacturingOperationTaskSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ManufacturingOperationTaskSearchRowBasic : SearchRowBasic { }
    public partial class ManufacturingRouting : Record { }
    public partial class ManufacturingRoutingSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ManufacturingRoutingSearchRowBasic : SearchRowBasic { }
    public partial class MarkupItem : Record { }
    public partial class MerchandiseHierarchyNode : Record { }
    public partial class MerchandiseHierarchyNodeSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class MerchandiseHierarchyNodeSearchRowBasic : SearchRowBasic { }
    public partial class Message : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class MessageSearchBasic : SearchRecordBasic { }
    public partial class MessageSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class MessageSearchRowBasic : SearchRowBasic { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class MseSubsidiarySearchRowBasic : SearchRowBasic { }
    public partial class Nexus : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class NexusSearchBasic : SearchRecordBasic { }
    public partial class NexusSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class NexusSearchRowBasic : SearchRowBasic { }
    public partial class NonInventoryPurchaseItem : Record { }
    public partial class NonInventoryResaleItem : Record { }
    public partial class NonInventorySaleItem : Record { }
    public partial class Note : Record { }
    public partial class NoteSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class NoteSearchRowBasic : SearchRowBasic { }
    public partial class NoteType : Record { }
    public partial class NoteTypeSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class NoteTypeSearchRowBasic : SearchRowBasic { }
    [XmlTypeAttribute(Namespace="urn:sales_2020_1.transactions.webservices.netsuite.com")] public partial class Opportunity : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class OpportunitySearchBasic : SearchRecordBasic { }
    [XmlTypeAttribute(Namespace="urn:sales_2020_1.transactions.webservices.netsuite.com")] public partial class OpportunitySearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class OpportunitySearchRowBasic : SearchRowBasic { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class OriginatingLeadSearchBasic : SearchRecordBasic { }
    public partial class OriginatingLeadSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class OriginatingLeadSearchRowBasic : SearchRowBasic { }
    public partial class OtherChargePurchaseItem : Record { }
    public partial class OtherChargeResaleItem : Record { }
    public partial class OtherChargeSaleItem : Record { }
    public partial class OtherCustomField : Record { }
    public partial class OtherNameCategory : Record { }
    public partial class OtherNameCategorySearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class OtherNameCategorySearchRowBasic : SearchRowBasic { }
    public partial class Partner : Record { }
    public partial class PartnerCategory : Record { }
    public partial class PartnerCategorySearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class PartnerCategorySearchRowBasic : SearchRowBasic { }
    [XmlTypeAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")] public partial class PartnerInfo { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class PartnerSearchBasic : SearchRecordBasic { }
    public partial class PartnerSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class PartnerSearchRowBasic : SearchRowBasic { }
    [XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")] public partial class Passport { }
    public partial class Paycheck : Record { }
    public partial class PaycheckJournal : Record { }
    public partial class PaycheckSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class PaycheckSearchRowBasic : SearchRowBasic { }
    public partial class PaymentCard : Record { }
    public partial class PaymentCardToken : Record { }
    public partial class PaymentInstrumentSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class PaymentInstrumentSearchRowBasic : SearchRowBasic { }
    public partial class PaymentItem : Record { }
    public partial class PaymentMethod : Record { }
    public partial class PaymentMethodSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class PaymentMethodSearchRowBasic : SearchRowBasic { }
    public partial class PaymentOptionSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class PaymentOptionSearchRowBasic : SearchRowBasic { }
    public partial class PayrollItem : Record { }
    public partial class PayrollItemSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class PayrollItemSearchRowBasic : SearchRowBasic { }
    public partial class PeriodEndJournal : Record { }
    public partial class PhoneCall : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class PhoneCallSearchBasic : SearchRecordBasic { }
    public partial class PhoneCallSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class PhoneCallSearchRowBasic : SearchRowBasic { }
    public partial class PostingTransactionSummaryField { }
    public partial class PostingTransactionSummaryFilter { }
    public partial class PriceLevel : Record { }
    public partial class PriceLevelSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class PriceLevelSearchRowBasic : SearchRowBasic { }
    public partial class PricingGroup : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class PricingGroupSearchBasic : SearchRecordBasic { }
    public partial class PricingGroupSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class PricingGroupSearchRowBasic : SearchRowBasic { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class PricingSearchBasic : SearchRecordBasic { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class PricingSearchRowBasic : SearchRowBasic { }
    [XmlTypeAttribute(Namespace="urn:scheduling_2020_1.activities.webservices.netsuite.com")] public partial class ProjectTask : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ProjectTaskAssignmentSearchRowBasic : SearchRowBasic { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ProjectTaskSearchRowBasic : SearchRowBasic { }
    public partial class PromotionCode : Record { }
    public partial class PromotionCodeSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class PromotionCodeSearchRowBasic : SearchRowBasic { }
    public partial class PurchaseOrder : Record { }
    public partial class PurchaseRequisition : Record { }
    [XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")] public partial class RecordRef { }
    public partial class ResourceAllocationAllocationUnit { }
    public partial class ResourceAllocationApprovalStatus { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ResourceAllocationSearchBasic : SearchRecordBasic { }
    [XmlTypeAttribute(Namespace="urn:scheduling_2020_1.activities.webservices.netsuite.com")] public partial class ResourceAllocationSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class ResourceAllocationSearchRowBasic : SearchRowBasic { }
    public partial class ReturnAuthorization : Record { }
    public partial class RevRecSchedule : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class RevRecScheduleSearchBasic : SearchRecordBasic { }
    public partial class RevRecScheduleSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class RevRecScheduleSearchRowBasic : SearchRowBasic { }
    public partial class RevRecTemplate : Record { }
    public partial class RevRecTemplateSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class RevRecTemplateSearchRowBasic : SearchRowBasic { }
    public partial class SalesOrder : Record { }
    public partial class SalesRole : Record { }
    public partial class SalesRoleSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class SalesRoleSearchRowBasic : SearchRowBasic { }
    public partial class SalesTaxItemAvailable { }
    public partial class SalesTaxItemSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class SalesTaxItemSearchRowBasic : SearchRowBasic { }
    [XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")] public partial class SearchCustomField { }
    [XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")] public partial class SearchDateField { }
    [XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")] public partial class SearchDoubleField { }
    [XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")] public partial class SearchEnumMultiSelectField { }
    [XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")] public partial class SearchLongField { }
    [XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")] public partial class SearchMultiSelectCustomField { }
    [XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")] public partial class SearchMultiSelectField { }
    [XmlTypeAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")] public partial class SearchPreferences { }
    [XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")] public partial class SearchRecord { }
    [XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")] public partial class SearchResult { }
    [XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")] public partial class SearchRowBasic : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")] public partial class SearchStringField { }
    public partial class SearchTextNumberFieldOperator { }
    public partial class SerializedAssemblyItem : Record { }
    public partial class SerializedInventoryItem : Record { }
    public partial class ServicePurchaseItem : Record { }
    public partial class ServiceResaleItem : Record { }
    public partial class ServiceSaleItem : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class SiteCategorySearchBasic : SearchRecordBasic { }
    public partial class SiteCategorySearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class SiteCategorySearchRowBasic : SearchRowBasic { }
    [XmlTypeAttribute(Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")] public partial class SoapFault { }
    [XmlTypeAttribute(Namespace="urn:support_2020_1.lists.webservices.netsuite.com")] public partial class Solution : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class SolutionSearchBasic : SearchRecordBasic { }
    [XmlTypeAttribute(Namespace="urn:support_2020_1.lists.webservices.netsuite.com")] public partial class SolutionSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class SolutionSearchRowBasic : SearchRowBasic { }
    public partial class State : Record { }
    public partial class StatisticalJournalEntry : Record { }
    [XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")] public partial class Status { }
    public partial class Subsidiary : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class SubsidiarySearchBasic : SearchRecordBasic { }
    public partial class SubsidiarySearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class SubsidiarySearchRowBasic : SearchRowBasic { }
    public partial class SubtotalItem : Record { }
    [XmlTypeAttribute(Namespace="urn:support_2020_1.lists.webservices.netsuite.com")] public partial class SupportCase : Record { }
    public partial class SupportCaseIssue : Record { }
    public partial class SupportCaseOrigin : Record { }
    public partial class SupportCasePriority : Record { }
    [XmlTypeAttribute(Namespace="urn:support_2020_1.lists.webservices.netsuite.com")] public partial class SupportCaseSearch : SearchRecord { }
    [XmlTypeAttribute(Namespace="urn:support_2020_1.lists.webservices.netsuite.com")] public partial class SupportCaseSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class SupportCaseSearchRowBasic : SearchRowBasic { }
    public partial class SupportCaseStatus : Record { }
    public partial class SupportCaseType : Record { }
    public partial class Task : Record { }
    public partial class TaskSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class TaskSearchRowBasic : SearchRowBasic { }
    public partial class TaxAcct : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class TaxDetailSearchRowBasic : SearchRowBasic { }
    public partial class TaxGroupSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class TaxGroupSearchRowBasic : SearchRowBasic { }
    public partial class TaxTypeSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class TaxTypeSearchRowBasic : SearchRowBasic { }
    public partial class Term : Record { }
    public partial class TermSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class TermSearchRowBasic : SearchRowBasic { }
    public partial class TimeBill : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class TimeBillSearchBasic : SearchRecordBasic { }
    public partial class TimeBillSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class TimeBillSearchRowBasic : SearchRowBasic { }
    public partial class TimeEntry : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class TimeEntrySearchBasic : SearchRecordBasic { }
    public partial class TimeEntrySearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class TimeEntrySearchRowBasic : SearchRowBasic { }
    public partial class TimeSheet : Record { }
    public partial class TimeSheetSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class TimeSheetSearchRowBasic : SearchRowBasic { }
    [XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")] public partial class TokenPassport { }
    [XmlTypeAttribute(Namespace="urn:support_2020_1.lists.webservices.netsuite.com")] public partial class Topic : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class TopicSearchBasic : SearchRecordBasic { }
    [XmlTypeAttribute(Namespace="urn:support_2020_1.lists.webservices.netsuite.com")] public partial class TopicSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class TopicSearchRowBasic : SearchRowBasic { }
    public partial class TransactionBodyCustomField : Record { }
    public partial class TransactionColumnCustomField : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class TransactionSearchBasic : SearchRecordBasic { }
    [XmlTypeAttribute(Namespace="urn:sales_2020_1.transactions.webservices.netsuite.com")] public partial class TransactionSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class TransactionSearchRowBasic : SearchRowBasic { }
    public partial class TransferOrder : Record { }
    [XmlTypeAttribute(Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")] public partial class UnexpectedErrorFault { }
    public partial class UnitsType : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class UnitsTypeSearchBasic : SearchRecordBasic { }
    public partial class UnitsTypeSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class UnitsTypeSearchRowBasic : SearchRowBasic { }
    public partial class Usage : Record { }
    public partial class UsageSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class UsageSearchRowBasic : SearchRowBasic { }
    public partial class Vendor : Record { }
    public partial class VendorBill : Record { }
    public partial class VendorCategory : Record { }
    public partial class VendorCategorySearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class VendorCategorySearchRowBasic : SearchRowBasic { }
    public partial class VendorCredit : Record { }
    public partial class VendorPayment : Record { }
    public partial class VendorReturnAuthorization : Record { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class VendorSearchBasic : SearchRecordBasic { }
    public partial class VendorSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class VendorSearchRowBasic : SearchRowBasic { }
    public partial class VendorSubsidiaryRelationship : Record { }
    public partial class VendorSubsidiaryRelationshipSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class VendorSubsidiaryRelationshipSearchRowBasic : SearchRowBasic { }
    public partial class WinLossReason : Record { }
    public partial class WinLossReasonSearchRow : SearchRow { }
    [XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")] public partial class WinLossReasonSearchRowBasic : SearchRowBasic { }
    public partial class WorkOrder : Record { }
    public partial class WorkOrderClose : Record { }
    public partial class WorkOrderCompletion : Record { }
    public partial class WorkOrderIssue : Record { }
    [XmlTypeAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")] public partial class WriteResponse { }
}
