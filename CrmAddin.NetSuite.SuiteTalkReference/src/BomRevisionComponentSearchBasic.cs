namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public partial class BomRevisionComponentSearchBasic : SearchRecordBasic {
        
        private SearchDoubleField bomQuantityField;
        
        private SearchMultiSelectField bomRevisionField;
        
        private SearchDoubleField componentYieldField;
        
        private SearchStringField descriptionField;
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchMultiSelectField itemField;
        
        private SearchEnumMultiSelectField itemSourceField;
        
        private SearchStringField itemSubtypeField;
        
        private SearchMultiSelectField itemTypeField;
        
        private SearchLongField lineIdField;
        
        private SearchDoubleField quantityField;
        
        private SearchStringField unitsField;
        
        private SearchDoubleField weightField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField bomQuantity {
            get {
                return this.bomQuantityField;
            }
            set {
                this.bomQuantityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField bomRevision {
            get {
                return this.bomRevisionField;
            }
            set {
                this.bomRevisionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField componentYield {
            get {
                return this.componentYieldField;
            }
            set {
                this.componentYieldField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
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
        public SearchMultiSelectField item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchEnumMultiSelectField itemSource {
            get {
                return this.itemSourceField;
            }
            set {
                this.itemSourceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField itemSubtype {
            get {
                return this.itemSubtypeField;
            }
            set {
                this.itemSubtypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField itemType {
            get {
                return this.itemTypeField;
            }
            set {
                this.itemTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField lineId {
            get {
                return this.lineIdField;
            }
            set {
                this.lineIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField units {
            get {
                return this.unitsField;
            }
            set {
                this.unitsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField weight {
            get {
                return this.weightField;
            }
            set {
                this.weightField = value;
            }
        }
    }
}
