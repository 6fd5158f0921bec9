namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1
{
    using System.Diagnostics;
    using System.Xml.Serialization;

    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlType(Namespace="urn:common_2020_1.platform.webservices.netsuite.com")]
    public class TaskSearchBasic : SearchRecordBasic
    {
        
        private SearchDoubleField actualTimeField;
        
        private SearchMultiSelectField assignedField;
        
        private SearchMultiSelectField companyField;
        
        private SearchDateField completedDateField;
        
        private SearchMultiSelectField contactField;
        
        private SearchDateField createdDateField;
        
        private SearchDateField endDateField;
        
        private SearchDoubleField estimatedTimeField;
        
        private SearchDoubleField estimatedTimeOverrideField;
        
        private SearchMultiSelectField externalIdField;
        
        private SearchStringField externalIdStringField;
        
        private SearchMultiSelectField internalIdField;
        
        private SearchLongField internalIdNumberField;
        
        private SearchBooleanField isJobSummaryTaskField;
        
        private SearchBooleanField isJobTaskField;
        
        private SearchBooleanField isPrivateField;
        
        private SearchDateField lastModifiedDateField;
        
        private SearchLongField milestoneField;
        
        private SearchMultiSelectField ownerField;
        
        private SearchLongField percentCompleteField;
        
        private SearchLongField percentTimeCompleteField;
        
        private SearchEnumMultiSelectField priorityField;
        
        private SearchDateField startDateField;
        
        private SearchEnumMultiSelectField statusField;
        
        private SearchDoubleField timeRemainingField;
        
        private SearchStringField titleField;
        
        private SearchCustomField[] customFieldListField;

        public TaskSearchBasic()
        {
        }

        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField actualTime
        {
            get
            {
                return this.actualTimeField;
            }
            set
            {
                this.actualTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField assigned
        {
            get
            {
                return this.assignedField;
            }
            set
            {
                this.assignedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField company
        {
            get
            {
                return this.companyField;
            }
            set
            {
                this.companyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField completedDate
        {
            get
            {
                return this.completedDateField;
            }
            set
            {
                this.completedDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField contact
        {
            get
            {
                return this.contactField;
            }
            set
            {
                this.contactField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField createdDate
        {
            get
            {
                return this.createdDateField;
            }
            set
            {
                this.createdDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField endDate
        {
            get
            {
                return this.endDateField;
            }
            set
            {
                this.endDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField estimatedTime
        {
            get
            {
                return this.estimatedTimeField;
            }
            set
            {
                this.estimatedTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField estimatedTimeOverride
        {
            get
            {
                return this.estimatedTimeOverrideField;
            }
            set
            {
                this.estimatedTimeOverrideField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField externalId
        {
            get
            {
                return this.externalIdField;
            }
            set
            {
                this.externalIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField externalIdString
        {
            get
            {
                return this.externalIdStringField;
            }
            set
            {
                this.externalIdStringField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField internalId
        {
            get
            {
                return this.internalIdField;
            }
            set
            {
                this.internalIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField internalIdNumber
        {
            get
            {
                return this.internalIdNumberField;
            }
            set
            {
                this.internalIdNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField isJobSummaryTask
        {
            get
            {
                return this.isJobSummaryTaskField;
            }
            set
            {
                this.isJobSummaryTaskField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField isJobTask
        {
            get
            {
                return this.isJobTaskField;
            }
            set
            {
                this.isJobTaskField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchBooleanField isPrivate
        {
            get
            {
                return this.isPrivateField;
            }
            set
            {
                this.isPrivateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField lastModifiedDate
        {
            get
            {
                return this.lastModifiedDateField;
            }
            set
            {
                this.lastModifiedDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField milestone
        {
            get
            {
                return this.milestoneField;
            }
            set
            {
                this.milestoneField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchMultiSelectField owner
        {
            get
            {
                return this.ownerField;
            }
            set
            {
                this.ownerField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField percentComplete
        {
            get
            {
                return this.percentCompleteField;
            }
            set
            {
                this.percentCompleteField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchLongField percentTimeComplete
        {
            get
            {
                return this.percentTimeCompleteField;
            }
            set
            {
                this.percentTimeCompleteField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchEnumMultiSelectField priority
        {
            get
            {
                return this.priorityField;
            }
            set
            {
                this.priorityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDateField startDate
        {
            get
            {
                return this.startDateField;
            }
            set
            {
                this.startDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchEnumMultiSelectField status
        {
            get
            {
                return this.statusField;
            }
            set
            {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchDoubleField timeRemaining
        {
            get
            {
                return this.timeRemainingField;
            }
            set
            {
                this.timeRemainingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public SearchStringField title
        {
            get
            {
                return this.titleField;
            }
            set
            {
                this.titleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArray()]
        [System.Xml.Serialization.XmlArrayItem("customField", Namespace="urn:core_2020_1.platform.webservices.netsuite.com", IsNullable=false)]
        public SearchCustomField[] customFieldList
        {
            get
            {
                return this.customFieldListField;
            }
            set
            {
                this.customFieldListField = value;
            }
        }
    }
}
