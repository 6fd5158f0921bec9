namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public partial class CampaignSearchBasic : SearchRecordBasic {
        
        private SearchMultiSelectField audienceField;
        
        private SearchDoubleField baseCostField;
        
        private SearchEnumMultiSelectField campaignEventTypeField;
        
        private SearchStringField campaignIdField;
        
        private SearchMultiSelectField categoryField;
        
        private SearchMultiSelectField channelField;
        
        private SearchDoubleField costField;
        
        private SearchDateField createdDateField;
        
        private SearchDateField endDateField;
        
        private SearchStringField eventField;
        
        private SearchDoubleField expectedRevenueField;
        
        private SearchMultiSelectField externalIdField;
        
        private SearchStringField externalIdStringField;
        
        private SearchMultiSelectField familyField;
        
        private SearchMultiSelectField groupField;
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchBooleanField isInactiveField;
        
        private SearchBooleanField isSalesCampaignField;
        
        private SearchMultiSelectField itemField;
        
        private SearchStringField keywordField;
        
        private SearchDateField lastModifiedDateField;
        
        private SearchMultiSelectField managerField;
        
        private SearchMultiSelectField managerRoleField;
        
        private SearchLongField numberField;
        
        private SearchMultiSelectField offerField;
        
        private SearchMultiSelectField promoCodeField;
        
        private SearchMultiSelectField recipientField;
        
        private SearchEnumMultiSelectField responseField;
        
        private SearchEnumMultiSelectField responseCategoryField;
        
        private SearchLongField responseCodeField;
        
        private SearchStringField responseCommentsField;
        
        private SearchDateField responseDateField;
        
        private SearchDateField scheduleDateField;
        
        private SearchMultiSelectField searchEngineField;
        
        private SearchDateField startDateField;
        
        private SearchEnumMultiSelectField statusField;
        
        private SearchMultiSelectField subscriptionField;
        
        private SearchMultiSelectField templateField;
        
        private SearchStringField titleField;
        
        private SearchMultiSelectField verticalField;
        
        private SearchCustomField[] customFieldListField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField audience {
            get {
                return this.audienceField;
            }
            set {
                this.audienceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField baseCost {
            get {
                return this.baseCostField;
            }
            set {
                this.baseCostField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchEnumMultiSelectField campaignEventType {
            get {
                return this.campaignEventTypeField;
            }
            set {
                this.campaignEventTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField campaignId {
            get {
                return this.campaignIdField;
            }
            set {
                this.campaignIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField category {
            get {
                return this.categoryField;
            }
            set {
                this.categoryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField channel {
            get {
                return this.channelField;
            }
            set {
                this.channelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField cost {
            get {
                return this.costField;
            }
            set {
                this.costField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField createdDate {
            get {
                return this.createdDateField;
            }
            set {
                this.createdDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField endDate {
            get {
                return this.endDateField;
            }
            set {
                this.endDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField @event {
            get {
                return this.eventField;
            }
            set {
                this.eventField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField expectedRevenue {
            get {
                return this.expectedRevenueField;
            }
            set {
                this.expectedRevenueField = value;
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
        public SearchMultiSelectField family {
            get {
                return this.familyField;
            }
            set {
                this.familyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField group {
            get {
                return this.groupField;
            }
            set {
                this.groupField = value;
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
        public SearchBooleanField isSalesCampaign {
            get {
                return this.isSalesCampaignField;
            }
            set {
                this.isSalesCampaignField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField keyword {
            get {
                return this.keywordField;
            }
            set {
                this.keywordField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField lastModifiedDate {
            get {
                return this.lastModifiedDateField;
            }
            set {
                this.lastModifiedDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField manager {
            get {
                return this.managerField;
            }
            set {
                this.managerField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField managerRole {
            get {
                return this.managerRoleField;
            }
            set {
                this.managerRoleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField offer {
            get {
                return this.offerField;
            }
            set {
                this.offerField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField promoCode {
            get {
                return this.promoCodeField;
            }
            set {
                this.promoCodeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField recipient {
            get {
                return this.recipientField;
            }
            set {
                this.recipientField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchEnumMultiSelectField response {
            get {
                return this.responseField;
            }
            set {
                this.responseField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchEnumMultiSelectField responseCategory {
            get {
                return this.responseCategoryField;
            }
            set {
                this.responseCategoryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField responseCode {
            get {
                return this.responseCodeField;
            }
            set {
                this.responseCodeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField responseComments {
            get {
                return this.responseCommentsField;
            }
            set {
                this.responseCommentsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField responseDate {
            get {
                return this.responseDateField;
            }
            set {
                this.responseDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField scheduleDate {
            get {
                return this.scheduleDateField;
            }
            set {
                this.scheduleDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField searchEngine {
            get {
                return this.searchEngineField;
            }
            set {
                this.searchEngineField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField startDate {
            get {
                return this.startDateField;
            }
            set {
                this.startDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchEnumMultiSelectField status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField subscription {
            get {
                return this.subscriptionField;
            }
            set {
                this.subscriptionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField template {
            get {
                return this.templateField;
            }
            set {
                this.templateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField vertical {
            get {
                return this.verticalField;
            }
            set {
                this.verticalField = value;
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
}
