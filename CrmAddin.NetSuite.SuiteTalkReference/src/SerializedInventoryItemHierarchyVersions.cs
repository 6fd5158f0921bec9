using System;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.CodeDom.Compiler;

namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    [GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThroughAttribute()]
    [XmlTypeAttribute(Namespace = "urn:accounting_2020_1.lists.webservices.netsuite.com")]
    public class SerializedInventoryItemHierarchyVersions {
        
        private bool isIncludedField;

        private bool isIncludedFieldSpecified;

        private RecordRef hierarchyVersionField;

        private System.DateTime startDateField;

        private bool startDateFieldSpecified;

        private System.DateTime endDateField;

        private bool endDateFieldSpecified;

        private RecordRef hierarchyNodeField;
        
        [XmlElementAttribute()]
        public bool isIncluded {
            get {
                return this.isIncludedField;
            }
            set {
                this.isIncludedField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool isIncludedSpecified {
            get {
                return this.isIncludedFieldSpecified;
            }
            set {
                this.isIncludedFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute()]
        public RecordRef hierarchyVersion {
            get {
                return this.hierarchyVersionField;
            }
            set {
                this.hierarchyVersionField = value;
            }
        }
        
        [XmlElementAttribute()]
        public System.DateTime startDate {
            get {
                return this.startDateField;
            }
            set {
                this.startDateField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool startDateSpecified {
            get {
                return this.startDateFieldSpecified;
            }
            set {
                this.startDateFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute()]
        public System.DateTime endDate {
            get {
                return this.endDateField;
            }
            set {
                this.endDateField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool endDateSpecified {
            get {
                return this.endDateFieldSpecified;
            }
            set {
                this.endDateFieldSpecified = value;
            }
        }
        
        [XmlElementAttribute()]
        public RecordRef hierarchyNode {
            get {
                return this.hierarchyNodeField;
            }
            set {
                this.hierarchyNodeField = value;
            }
        }
    }
}
