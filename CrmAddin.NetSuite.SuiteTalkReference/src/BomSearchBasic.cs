namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public partial class BomSearchBasic : SearchRecordBasic {
        
        private SearchBooleanField availableForAllAssembliesField;
        
        private SearchBooleanField availableForAllLocationsField;
        
        private SearchDateField createdDateField;
        
        private SearchMultiSelectField externalIdField;
        
        private SearchStringField externalIdStringField;
        
        private SearchBooleanField includeChildrenField;
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchBooleanField isInactiveField;
        
        private SearchMultiSelectField legacyBomForAssemblyField;
        
        private SearchStringField memoField;
        
        private SearchStringField nameField;
        
        private SearchMultiSelectField restrictToAssembliesField;
        
        private SearchMultiSelectField restrictToLocationsField;
        
        private SearchMultiSelectField subsidiaryField;
        
        private SearchBooleanField useComponentYieldField;
        
        private SearchBooleanField usedOnAssemblyField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField availableForAllAssemblies {
            get {
                return this.availableForAllAssembliesField;
            }
            set {
                this.availableForAllAssembliesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField availableForAllLocations {
            get {
                return this.availableForAllLocationsField;
            }
            set {
                this.availableForAllLocationsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField createdDate {
            get {
                return this.createdDateField;
            }
            set {
                this.createdDateField = value;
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
        public SearchBooleanField includeChildren {
            get {
                return this.includeChildrenField;
            }
            set {
                this.includeChildrenField = value;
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
        public SearchMultiSelectField legacyBomForAssembly {
            get {
                return this.legacyBomForAssemblyField;
            }
            set {
                this.legacyBomForAssemblyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField memo {
            get {
                return this.memoField;
            }
            set {
                this.memoField = value;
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
        public SearchMultiSelectField restrictToAssemblies {
            get {
                return this.restrictToAssembliesField;
            }
            set {
                this.restrictToAssembliesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField restrictToLocations {
            get {
                return this.restrictToLocationsField;
            }
            set {
                this.restrictToLocationsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField subsidiary {
            get {
                return this.subsidiaryField;
            }
            set {
                this.subsidiaryField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField useComponentYield {
            get {
                return this.useComponentYieldField;
            }
            set {
                this.useComponentYieldField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField usedOnAssembly {
            get {
                return this.usedOnAssemblyField;
            }
            set {
                this.usedOnAssemblyField = value;
            }
        }
    }
}
