namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public class AccountingPeriodSearchBasic : SearchRecordBasic {
        
        private SearchBooleanField allLockedField;
        
        private SearchBooleanField allowNonGlChangesField;
        
        private SearchBooleanField apLockedField;
        
        private SearchBooleanField arLockedField;
        
        private SearchBooleanField closedField;
        
        private SearchDateField closedOnDateField;
        
        private SearchDateField endDateField;
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchBooleanField isAdjustField;
        
        private SearchBooleanField isInactiveField;
        
        private SearchBooleanField isQuarterField;
        
        private SearchBooleanField isYearField;
        
        private SearchMultiSelectField parentField;
        
        private SearchBooleanField payrollLockedField;
        
        private SearchStringField periodNameField;
        
        private SearchDateField startDateField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField allLocked {
            get {
                return this.allLockedField;
            }
            set {
                this.allLockedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField allowNonGlChanges {
            get {
                return this.allowNonGlChangesField;
            }
            set {
                this.allowNonGlChangesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField apLocked {
            get {
                return this.apLockedField;
            }
            set {
                this.apLockedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField arLocked {
            get {
                return this.arLockedField;
            }
            set {
                this.arLockedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField closed {
            get {
                return this.closedField;
            }
            set {
                this.closedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField closedOnDate {
            get {
                return this.closedOnDateField;
            }
            set {
                this.closedOnDateField = value;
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
        public SearchBooleanField isAdjust {
            get {
                return this.isAdjustField;
            }
            set {
                this.isAdjustField = value;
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
        public SearchBooleanField isQuarter {
            get {
                return this.isQuarterField;
            }
            set {
                this.isQuarterField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField isYear {
            get {
                return this.isYearField;
            }
            set {
                this.isYearField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField parent {
            get {
                return this.parentField;
            }
            set {
                this.parentField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField payrollLocked {
            get {
                return this.payrollLockedField;
            }
            set {
                this.payrollLockedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField periodName {
            get {
                return this.periodNameField;
            }
            set {
                this.periodNameField = value;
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
    }
}
