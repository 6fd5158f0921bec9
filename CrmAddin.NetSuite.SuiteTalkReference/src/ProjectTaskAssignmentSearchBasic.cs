namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public class ProjectTaskAssignmentSearchBasic : SearchRecordBasic {
        
        private SearchDoubleField actualWorkField;
        
        private SearchDoubleField costField;
        
        private SearchDoubleField costBaseField;
        
        private SearchDateField endDateField;
        
        private SearchDoubleField estimatedWorkField;
        
        private SearchDoubleField estimatedWorkBaselineField;
        
        private SearchDoubleField grossProfitField;
        
        private SearchDoubleField grossProfitBaseField;
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchDoubleField plannedWorkField;
        
        private SearchDoubleField plannedWorkBaselineField;
        
        private SearchDoubleField priceField;
        
        private SearchDoubleField priceBaseField;
        
        private SearchMultiSelectField resourceField;
        
        private SearchStringField resourceNameField;
        
        private SearchStringField serviceItemField;
        
        private SearchStringField serviceItemDescField;
        
        private SearchDateField startDateField;
        
        private SearchDoubleField unitCostField;
        
        private SearchDoubleField unitCostBaseField;
        
        private SearchDoubleField unitPriceField;
        
        private SearchDoubleField unitPriceBaseField;
        
        private SearchDoubleField unitsField;
        
        private SearchMultiSelectField workCalendarField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField actualWork {
            get {
                return this.actualWorkField;
            }
            set {
                this.actualWorkField = value;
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
        public SearchDoubleField costBase {
            get {
                return this.costBaseField;
            }
            set {
                this.costBaseField = value;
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
        public SearchDoubleField estimatedWork {
            get {
                return this.estimatedWorkField;
            }
            set {
                this.estimatedWorkField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField estimatedWorkBaseline {
            get {
                return this.estimatedWorkBaselineField;
            }
            set {
                this.estimatedWorkBaselineField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField grossProfit {
            get {
                return this.grossProfitField;
            }
            set {
                this.grossProfitField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField grossProfitBase {
            get {
                return this.grossProfitBaseField;
            }
            set {
                this.grossProfitBaseField = value;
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
        public SearchDoubleField plannedWork {
            get {
                return this.plannedWorkField;
            }
            set {
                this.plannedWorkField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField plannedWorkBaseline {
            get {
                return this.plannedWorkBaselineField;
            }
            set {
                this.plannedWorkBaselineField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField price {
            get {
                return this.priceField;
            }
            set {
                this.priceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField priceBase {
            get {
                return this.priceBaseField;
            }
            set {
                this.priceBaseField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField resource {
            get {
                return this.resourceField;
            }
            set {
                this.resourceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField resourceName {
            get {
                return this.resourceNameField;
            }
            set {
                this.resourceNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField serviceItem {
            get {
                return this.serviceItemField;
            }
            set {
                this.serviceItemField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField serviceItemDesc {
            get {
                return this.serviceItemDescField;
            }
            set {
                this.serviceItemDescField = value;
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
        public SearchDoubleField unitCost {
            get {
                return this.unitCostField;
            }
            set {
                this.unitCostField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField unitCostBase {
            get {
                return this.unitCostBaseField;
            }
            set {
                this.unitCostBaseField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField unitPrice {
            get {
                return this.unitPriceField;
            }
            set {
                this.unitPriceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField unitPriceBase {
            get {
                return this.unitPriceBaseField;
            }
            set {
                this.unitPriceBaseField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField units {
            get {
                return this.unitsField;
            }
            set {
                this.unitsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField workCalendar {
            get {
                return this.workCalendarField;
            }
            set {
                this.workCalendarField = value;
            }
        }
    }
}
