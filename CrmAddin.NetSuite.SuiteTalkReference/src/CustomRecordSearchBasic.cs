namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public partial class CustomRecordSearchBasic : SearchRecordBasic {
        
        private RecordRef recTypeField;
        
        private SearchBooleanField availableOfflineField;
        
        private SearchDateField createdField;
        
        private SearchMultiSelectField externalIdField;
        
        private SearchStringField externalIdStringField;
        
        private SearchLongField idField;
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchBooleanField isInactiveField;
        
        private SearchDateField lastModifiedField;
        
        private SearchMultiSelectField lastModifiedByField;
        
        private SearchStringField nameField;
        
        private SearchMultiSelectField ownerField;
        
        private SearchMultiSelectField parentField;
        
        private SearchCustomField[] customFieldListField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public RecordRef recType {
            get {
                return this.recTypeField;
            }
            set {
                this.recTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField availableOffline {
            get {
                return this.availableOfflineField;
            }
            set {
                this.availableOfflineField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField created {
            get {
                return this.createdField;
            }
            set {
                this.createdField = value;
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
        public SearchLongField id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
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
        public SearchBooleanField isInactive {
            get {
                return this.isInactiveField;
            }
            set {
                this.isInactiveField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField lastModified {
            get {
                return this.lastModifiedField;
            }
            set {
                this.lastModifiedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField lastModifiedBy {
            get {
                return this.lastModifiedByField;
            }
            set {
                this.lastModifiedByField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField owner {
            get {
                return this.ownerField;
            }
            set {
                this.ownerField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField parent {
            get {
                return this.parentField;
            }
            set {
                this.parentField = value;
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
