namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public class ProjectTaskSearchBasic : SearchRecordBasic {
        
        private SearchDoubleField actualWorkField;
        
        private SearchMultiSelectField assigneeField;
        
        private SearchMultiSelectField companyField;
        
        private SearchEnumMultiSelectField constraintTypeField;
        
        private SearchMultiSelectField contactField;
        
        private SearchDoubleField costField;
        
        private SearchDoubleField costBaseField;
        
        private SearchDoubleField costBaseBaselineField;
        
        private SearchDoubleField costBaselineField;
        
        private SearchDoubleField costBaseVarianceField;
        
        private SearchDoubleField costVarianceField;
        
        private SearchDoubleField costVariancePercentField;
        
        private SearchDateField createdDateField;
        
        private SearchDateField endDateField;
        
        private SearchDateField endDateBaselineField;
        
        private SearchDoubleField endDateVarianceField;
        
        private SearchDoubleField estimatedWorkField;
        
        private SearchDoubleField estimatedWorkBaselineField;
        
        private SearchDoubleField estimatedWorkVarianceField;
        
        private SearchDoubleField estimatedWorkVariancePercentField;
        
        private SearchMultiSelectField externalIdField;
        
        private SearchStringField externalIdStringField;
        
        private SearchDateField finishByDateField;
        
        private SearchLongField idField;
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchBooleanField isMilestoneField;
        
        private SearchBooleanField isSummaryTaskField;
        
        private SearchDateField lastModifiedDateField;
        
        private SearchBooleanField nonBillableTaskField;
        
        private SearchMultiSelectField ownerField;
        
        private SearchMultiSelectField parentField;
        
        private SearchDoubleField percentWorkCompleteField;
        
        private SearchDoubleField plannedWorkField;
        
        private SearchDoubleField plannedWorkBaselineField;
        
        private SearchMultiSelectField predecessorField;
        
        private SearchStringField predecessorsField;
        
        private SearchEnumMultiSelectField priorityField;
        
        private SearchDoubleField remainingWorkField;
        
        private SearchDateField startDateField;
        
        private SearchDateField startDateBaselineField;
        
        private SearchDoubleField startDateVarianceField;
        
        private SearchEnumMultiSelectField statusField;
        
        private SearchMultiSelectField successorField;
        
        private SearchStringField titleField;
        
        private SearchCustomField[] customFieldListField;
        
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
        public SearchMultiSelectField assignee {
            get {
                return this.assigneeField;
            }
            set {
                this.assigneeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField company {
            get {
                return this.companyField;
            }
            set {
                this.companyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchEnumMultiSelectField constraintType {
            get {
                return this.constraintTypeField;
            }
            set {
                this.constraintTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField contact {
            get {
                return this.contactField;
            }
            set {
                this.contactField = value;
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
        public SearchDoubleField costBaseBaseline {
            get {
                return this.costBaseBaselineField;
            }
            set {
                this.costBaseBaselineField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField costBaseline {
            get {
                return this.costBaselineField;
            }
            set {
                this.costBaselineField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField costBaseVariance {
            get {
                return this.costBaseVarianceField;
            }
            set {
                this.costBaseVarianceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField costVariance {
            get {
                return this.costVarianceField;
            }
            set {
                this.costVarianceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField costVariancePercent {
            get {
                return this.costVariancePercentField;
            }
            set {
                this.costVariancePercentField = value;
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
        public SearchDateField endDateBaseline {
            get {
                return this.endDateBaselineField;
            }
            set {
                this.endDateBaselineField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField endDateVariance {
            get {
                return this.endDateVarianceField;
            }
            set {
                this.endDateVarianceField = value;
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
        public SearchDoubleField estimatedWorkVariance {
            get {
                return this.estimatedWorkVarianceField;
            }
            set {
                this.estimatedWorkVarianceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField estimatedWorkVariancePercent {
            get {
                return this.estimatedWorkVariancePercentField;
            }
            set {
                this.estimatedWorkVariancePercentField = value;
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
        public SearchDateField finishByDate {
            get {
                return this.finishByDateField;
            }
            set {
                this.finishByDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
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
        public SearchBooleanField isMilestone {
            get {
                return this.isMilestoneField;
            }
            set {
                this.isMilestoneField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField isSummaryTask {
            get {
                return this.isSummaryTaskField;
            }
            set {
                this.isSummaryTaskField = value;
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
        public SearchBooleanField nonBillableTask {
            get {
                return this.nonBillableTaskField;
            }
            set {
                this.nonBillableTaskField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField owner {
            get {
                return this.ownerField;
            }
            set {
                this.ownerField = value;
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
        public SearchDoubleField percentWorkComplete {
            get {
                return this.percentWorkCompleteField;
            }
            set {
                this.percentWorkCompleteField = value;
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
        public SearchMultiSelectField predecessor {
            get {
                return this.predecessorField;
            }
            set {
                this.predecessorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField predecessors {
            get {
                return this.predecessorsField;
            }
            set {
                this.predecessorsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchEnumMultiSelectField priority {
            get {
                return this.priorityField;
            }
            set {
                this.priorityField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField remainingWork {
            get {
                return this.remainingWorkField;
            }
            set {
                this.remainingWorkField = value;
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
        public SearchDateField startDateBaseline {
            get {
                return this.startDateBaselineField;
            }
            set {
                this.startDateBaselineField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField startDateVariance {
            get {
                return this.startDateVarianceField;
            }
            set {
                this.startDateVarianceField = value;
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
        public SearchMultiSelectField successor {
            get {
                return this.successorField;
            }
            set {
                this.successorField = value;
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
