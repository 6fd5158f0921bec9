#pragma warning disable 1591

namespace Device.Xsi.Client {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.Xml;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schema.broadsoft.com/xsi")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schema.broadsoft.com/xsi", IsNullable=false)]
    public partial class ACDDNISKey {
        
        private string dnisPhoneNumberField;
        
        private string extensionField;
        
        private bool useCustomCLIDSettingsField;
        
        private bool useCustomCLIDSettingsFieldSpecified;
        
        private string callingLineIdPhoneNumberField;
        
        private string callingLineIdLastNameField;
        
        private string callingLineIdFirstNameField;
        
        private bool useCustomDnisAnnouncementSettingsField;
        
        private bool useCustomDnisAnnouncementSettingsFieldSpecified;
        
        private ACDPriorityType priorityField;
        
        private bool allowOutgoingACDCallField;
        
        private bool allowOutgoingACDCallFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string dnisPhoneNumber {
            get {
                return this.dnisPhoneNumberField;
            }
            set {
                this.dnisPhoneNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string extension {
            get {
                return this.extensionField;
            }
            set {
                this.extensionField = value;
            }
        }
        
        public bool useCustomCLIDSettings {
            get {
                return this.useCustomCLIDSettingsField;
            }
            set {
                this.useCustomCLIDSettingsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool useCustomCLIDSettingsSpecified {
            get {
                return this.useCustomCLIDSettingsFieldSpecified;
            }
            set {
                this.useCustomCLIDSettingsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string callingLineIdPhoneNumber {
            get {
                return this.callingLineIdPhoneNumberField;
            }
            set {
                this.callingLineIdPhoneNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string callingLineIdLastName {
            get {
                return this.callingLineIdLastNameField;
            }
            set {
                this.callingLineIdLastNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string callingLineIdFirstName {
            get {
                return this.callingLineIdFirstNameField;
            }
            set {
                this.callingLineIdFirstNameField = value;
            }
        }
        
        public bool useCustomDnisAnnouncementSettings {
            get {
                return this.useCustomDnisAnnouncementSettingsField;
            }
            set {
                this.useCustomDnisAnnouncementSettingsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool useCustomDnisAnnouncementSettingsSpecified {
            get {
                return this.useCustomDnisAnnouncementSettingsFieldSpecified;
            }
            set {
                this.useCustomDnisAnnouncementSettingsFieldSpecified = value;
            }
        }
        
        public ACDPriorityType priority {
            get {
                return this.priorityField;
            }
            set {
                this.priorityField = value;
            }
        }
        
        public bool allowOutgoingACDCall {
            get {
                return this.allowOutgoingACDCallField;
            }
            set {
                this.allowOutgoingACDCallField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool allowOutgoingACDCallSpecified {
            get {
                return this.allowOutgoingACDCallFieldSpecified;
            }
            set {
                this.allowOutgoingACDCallFieldSpecified = value;
            }
        }
    }
}

#pragma warning restore 1591
