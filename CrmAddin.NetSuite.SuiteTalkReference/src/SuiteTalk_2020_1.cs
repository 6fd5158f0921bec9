namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public class AccountingTransactionSearchBasic : CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchRecordBasic {
        
        private CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchMultiSelectField accountField;
        
        private CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchMultiSelectField accountingBookField;
        
        private CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchMultiSelectField accountTypeField;
        
        private SearchDoubleField altSalesAmountField;
        
        private SearchDoubleField altSalesNetAmountField;
        
        private SearchDoubleField amountField;
        
        private SearchBooleanField bookSpecificTransactionField;
        
        private CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchMultiSelectField catchUpPeriodField;
        
        private SearchDoubleField creditAmountField;
        
        private SearchBooleanField customGLField;
        
        private SearchDoubleField debitAmountField;
        
        private SearchBooleanField deferRevRecField;
        
        private SearchDoubleField exchangeRateField;
        
        private SearchDoubleField grossAmountField;
        
        private CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchBooleanField multiSubsidiaryField;
        
        private SearchDoubleField netAmountField;
        
        private SearchBooleanField postingField;
        
        private SearchDoubleField quantityRevCommittedField;
        
        private SearchDoubleField recognizedRevenueField;
        
        private SearchEnumMultiSelectField revCommitStatusField;
        
        private SearchEnumMultiSelectField revenueStatusField;
        
        private SearchDateField revRecEndDateField;
        
        private SearchBooleanField revRecOnRevCommitmentField;
        
        private SearchDateField revRecStartDateField;
        
        private CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchMultiSelectField subsidiaryField;
        
        private SearchBooleanField tranIsVsoeBundleField;
        
        private SearchEnumMultiSelectField typeField;
        
        private SearchDoubleField vsoeAllocationField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchMultiSelectField account {
            get {
                return this.accountField;
            }
            set {
                this.accountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchMultiSelectField accountingBook {
            get {
                return this.accountingBookField;
            }
            set {
                this.accountingBookField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchMultiSelectField accountType {
            get {
                return this.accountTypeField;
            }
            set {
                this.accountTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField altSalesAmount {
            get {
                return this.altSalesAmountField;
            }
            set {
                this.altSalesAmountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField altSalesNetAmount {
            get {
                return this.altSalesNetAmountField;
            }
            set {
                this.altSalesNetAmountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField amount {
            get {
                return this.amountField;
            }
            set {
                this.amountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField bookSpecificTransaction {
            get {
                return this.bookSpecificTransactionField;
            }
            set {
                this.bookSpecificTransactionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchMultiSelectField catchUpPeriod {
            get {
                return this.catchUpPeriodField;
            }
            set {
                this.catchUpPeriodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField creditAmount {
            get {
                return this.creditAmountField;
            }
            set {
                this.creditAmountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField customGL {
            get {
                return this.customGLField;
            }
            set {
                this.customGLField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField debitAmount {
            get {
                return this.debitAmountField;
            }
            set {
                this.debitAmountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField deferRevRec {
            get {
                return this.deferRevRecField;
            }
            set {
                this.deferRevRecField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField exchangeRate {
            get {
                return this.exchangeRateField;
            }
            set {
                this.exchangeRateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField grossAmount {
            get {
                return this.grossAmountField;
            }
            set {
                this.grossAmountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchMultiSelectField internalId {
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
        public SearchBooleanField multiSubsidiary {
            get {
                return this.multiSubsidiaryField;
            }
            set {
                this.multiSubsidiaryField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField netAmount {
            get {
                return this.netAmountField;
            }
            set {
                this.netAmountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField posting {
            get {
                return this.postingField;
            }
            set {
                this.postingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField quantityRevCommitted {
            get {
                return this.quantityRevCommittedField;
            }
            set {
                this.quantityRevCommittedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField recognizedRevenue {
            get {
                return this.recognizedRevenueField;
            }
            set {
                this.recognizedRevenueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchEnumMultiSelectField revCommitStatus {
            get {
                return this.revCommitStatusField;
            }
            set {
                this.revCommitStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchEnumMultiSelectField revenueStatus {
            get {
                return this.revenueStatusField;
            }
            set {
                this.revenueStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField revRecEndDate {
            get {
                return this.revRecEndDateField;
            }
            set {
                this.revRecEndDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField revRecOnRevCommitment {
            get {
                return this.revRecOnRevCommitmentField;
            }
            set {
                this.revRecOnRevCommitmentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField revRecStartDate {
            get {
                return this.revRecStartDateField;
            }
            set {
                this.revRecStartDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchMultiSelectField subsidiary {
            get {
                return this.subsidiaryField;
            }
            set {
                this.subsidiaryField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField tranIsVsoeBundle {
            get {
                return this.tranIsVsoeBundleField;
            }
            set {
                this.tranIsVsoeBundleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchEnumMultiSelectField type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField vsoeAllocation {
            get {
                return this.vsoeAllocationField;
            }
            set {
                this.vsoeAllocationField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public class TimeSheetSearchBasic : CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchRecordBasic {
        
        private CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchMultiSelectField approvalStatusField;
        
        private CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchMultiSelectField employeeField;
        
        private CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchMultiSelectField externalIdField;
        
        private SearchStringField externalIdStringField;
        
        private SearchLongField idField;

        private CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchDateField timeSheetDateField;
        
        private SearchDoubleField totalHoursField;

        private CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchCustomField[] customFieldListField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchMultiSelectField approvalStatus {
            get {
                return this.approvalStatusField;
            }
            set {
                this.approvalStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchMultiSelectField employee {
            get {
                return this.employeeField;
            }
            set {
                this.employeeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchMultiSelectField externalId {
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
        public SearchLongField id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchMultiSelectField internalId {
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
        public SearchDateField timeSheetDate {
            get {
                return this.timeSheetDateField;
            }
            set {
                this.timeSheetDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField totalHours {
            get {
                return this.totalHoursField;
            }
            set {
                this.totalHoursField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayAttribute()]
        [System.Xml.Serialization.XmlArrayItemAttribute("customField", Namespace="urn:core_2020_1.platform.webservices.netsuite.com", IsNullable=false)]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchCustomField[] customFieldList {
            get {
                return this.customFieldListField;
            }
            set {
                this.customFieldListField = value;
            }
        }
    }
}
