using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MultiSelectCustomFieldRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SelectCustomFieldRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DateCustomFieldRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(StringCustomFieldRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BooleanCustomFieldRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DoubleCustomFieldRef))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LongCustomFieldRef))]
    public abstract class CustomFieldRef {
        
        private string internalIdField;
        
        private string scriptIdField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId {
            get {
                return this.internalIdField;
            }
            set {
                this.internalIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string scriptId {
            get {
                return this.scriptIdField;
            }
            set {
                this.scriptIdField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
    public class MultiSelectCustomFieldRef : CustomFieldRef {
        
        private ListOrRecordRef[] valueField;
        
        [System.Xml.Serialization.XmlElementAttribute("value")]
        public ListOrRecordRef[] value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
    public class ListOrRecordRef {
        
        private string nameField;
        
        private string internalIdField;
        
        private string externalIdField;
        
        private string typeIdField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string internalId {
            get {
                return this.internalIdField;
            }
            set {
                this.internalIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string externalId {
            get {
                return this.externalIdField;
            }
            set {
                this.externalIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string typeId {
            get {
                return this.typeIdField;
            }
            set {
                this.typeIdField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
    public class SelectCustomFieldRef : CustomFieldRef {
        
        private ListOrRecordRef valueField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public ListOrRecordRef value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
    public class DateCustomFieldRef : CustomFieldRef {
        
        private System.DateTime valueField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public System.DateTime value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
    public class StringCustomFieldRef : CustomFieldRef {

        private string valueField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
