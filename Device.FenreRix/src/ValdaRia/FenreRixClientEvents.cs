namespace ValdaRia {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5")]
    public partial class ExtendedQueue : PhoneQueue {
        
        private string agentsField;
        
        private string registeredAgentsField;
        
        private string supervisorsField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=0)]
        public string agents {
            get {
                return this.agentsField;
            }
            set {
                this.agentsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=1)]
        public string registeredAgents {
            get {
                return this.registeredAgentsField;
            }
            set {
                this.registeredAgentsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=2)]
        public string supervisors {
            get {
                return this.supervisorsField;
            }
            set {
                this.supervisorsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ExtendedPhoneTerminal))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5")]
    public partial class PhoneTerminal : PhoneCallerIDInfo {
        
        private string mohFolderField;
        
        private string noAnswerField;
        
        private string parkTimeoutField;
        
        private string virtualizationCodeField;
        
        private bool callWaitingField;
        
        private bool callWaitingFieldSpecified;
        
        private bool dndField;
        
        private bool dndFieldSpecified;
        
        private bool dndSndActiveField;
        
        private bool dndSndActiveFieldSpecified;
        
        private string dndSndField;
        
        private bool phoneAccessField;
        
        private bool phoneAccessFieldSpecified;
        
        private bool blockField;
        
        private bool blockFieldSpecified;
        
        private string phoneAccessPasswordField;
        
        public PhoneTerminal() {
            this.mohFolderField = "-1";
            this.parkTimeoutField = "180";
            this.phoneAccessPasswordField = "";
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        [System.ComponentModel.DefaultValueAttribute("-1")]
        public string mohFolder {
            get {
                return this.mohFolderField;
            }
            set {
                this.mohFolderField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=1)]
        public string noAnswer {
            get {
                return this.noAnswerField;
            }
            set {
                this.noAnswerField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=2)]
        [System.ComponentModel.DefaultValueAttribute("180")]
        public string parkTimeout {
            get {
                return this.parkTimeoutField;
            }
            set {
                this.parkTimeoutField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string virtualizationCode {
            get {
                return this.virtualizationCodeField;
            }
            set {
                this.virtualizationCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public bool callWaiting {
            get {
                return this.callWaitingField;
            }
            set {
                this.callWaitingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool callWaitingSpecified {
            get {
                return this.callWaitingFieldSpecified;
            }
            set {
                this.callWaitingFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool dnd {
            get {
                return this.dndField;
            }
            set {
                this.dndField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dndSpecified {
            get {
                return this.dndFieldSpecified;
            }
            set {
                this.dndFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public bool dndSndActive {
            get {
                return this.dndSndActiveField;
            }
            set {
                this.dndSndActiveField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dndSndActiveSpecified {
            get {
                return this.dndSndActiveFieldSpecified;
            }
            set {
                this.dndSndActiveFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string dndSnd {
            get {
                return this.dndSndField;
            }
            set {
                this.dndSndField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public bool phoneAccess {
            get {
                return this.phoneAccessField;
            }
            set {
                this.phoneAccessField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool phoneAccessSpecified {
            get {
                return this.phoneAccessFieldSpecified;
            }
            set {
                this.phoneAccessFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public bool block {
            get {
                return this.blockField;
            }
            set {
                this.blockField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool blockSpecified {
            get {
                return this.blockFieldSpecified;
            }
            set {
                this.blockFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        [System.ComponentModel.DefaultValueAttribute("")]
        public string phoneAccessPassword {
            get {
                return this.phoneAccessPasswordField;
            }
            set {
                this.phoneAccessPasswordField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5")]
    public partial class ExtendedPhoneTerminal : PhoneTerminal {
        
        private string terminalField;
        
        private string stateField;
        
        private string ipField;
        
        private string voicemailMsgQuotaField;
        
        private string faxMsgQuotaField;
        
        private string musicFilesQuotaField;
        
        private string soundFilesQuotaField;
        
        private string recordedMsgQuotaField;
        
        private DeviceRegistrationInfo[] registrationField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string terminal {
            get {
                return this.terminalField;
            }
            set {
                this.terminalField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string state {
            get {
                return this.stateField;
            }
            set {
                this.stateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string IP {
            get {
                return this.ipField;
            }
            set {
                this.ipField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string voicemailMsgQuota {
            get {
                return this.voicemailMsgQuotaField;
            }
            set {
                this.voicemailMsgQuotaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string faxMsgQuota {
            get {
                return this.faxMsgQuotaField;
            }
            set {
                this.faxMsgQuotaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string musicFilesQuota {
            get {
                return this.musicFilesQuotaField;
            }
            set {
                this.musicFilesQuotaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string soundFilesQuota {
            get {
                return this.soundFilesQuotaField;
            }
            set {
                this.soundFilesQuotaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string recordedMsgQuota {
            get {
                return this.recordedMsgQuotaField;
            }
            set {
                this.recordedMsgQuotaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("registration", Order=8)]
        public DeviceRegistrationInfo[] registration {
            get {
                return this.registrationField;
            }
            set {
                this.registrationField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5")]
    public partial class RechargeInfo {
        
        private string idField;
        
        private float creditField;
        
        private float availableCreditField;
        
        private bool availableCreditFieldSpecified;
        
        private string orderNoField;
        
        private System.DateTime crDateField;
        
        private bool crDateFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger", Order=0)]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public float credit {
            get {
                return this.creditField;
            }
            set {
                this.creditField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public float availableCredit {
            get {
                return this.availableCreditField;
            }
            set {
                this.availableCreditField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool availableCreditSpecified {
            get {
                return this.availableCreditFieldSpecified;
            }
            set {
                this.availableCreditFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string orderNo {
            get {
                return this.orderNoField;
            }
            set {
                this.orderNoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5", Order=4)]
        public System.DateTime crDate {
            get {
                return this.crDateField;
            }
            set {
                this.crDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool crDateSpecified {
            get {
                return this.crDateFieldSpecified;
            }
            set {
                this.crDateFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5")]
    public partial class CreditInfo {
        
        private string idField;
        
        private float creditField;
        
        private string orderNoField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger", Order=0)]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public float credit {
            get {
                return this.creditField;
            }
            set {
                this.creditField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string orderNo {
            get {
                return this.orderNoField;
            }
            set {
                this.orderNoField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CallerIDList))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5")]
    public partial class CallerIDInfo {
        
        private string callerIDField;
        
        private decimal pINField;
        
        private bool pINFieldSpecified;
        
        private unlimitedUFloat creditField;
        
        private string orderNoField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string CallerID {
            get {
                return this.callerIDField;
            }
            set {
                this.callerIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public decimal PIN {
            get {
                return this.pINField;
            }
            set {
                this.pINField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PINSpecified {
            get {
                return this.pINFieldSpecified;
            }
            set {
                this.pINFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public unlimitedUFloat credit {
            get {
                return this.creditField;
            }
            set {
                this.creditField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string orderNo {
            get {
                return this.orderNoField;
            }
            set {
                this.orderNoField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5")]
    public partial class unlimitedUFloat {
        
        private bool unlimitedField;
        
        private float valueField;
        
        public unlimitedUFloat() {
            this.unlimitedField = true;
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool unlimited {
            get {
                return this.unlimitedField;
            }
            set {
                this.unlimitedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public float Value {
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5")]
    public partial class CallerIDList : CallerIDInfo {
        
        private string idField;
        
        private bool statusField;
        
        private string rechargesField;
        
        private unlimitedUFloat availableCreditField;
        
        private System.DateTime crDateField;
        
        private bool crDateFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger", Order=0)]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=2)]
        public string recharges {
            get {
                return this.rechargesField;
            }
            set {
                this.rechargesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public unlimitedUFloat availableCredit {
            get {
                return this.availableCreditField;
            }
            set {
                this.availableCreditField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5", Order=4)]
        public System.DateTime crDate {
            get {
                return this.crDateField;
            }
            set {
                this.crDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool crDateSpecified {
            get {
                return this.crDateFieldSpecified;
            }
            set {
                this.crDateFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CardCodeList))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5")]
    public partial class CardCodeInfo {
        
        private string codeField;
        
        private decimal pINField;
        
        private bool pINFieldSpecified;
        
        private unlimitedUFloat creditField;
        
        private string orderNoField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public decimal PIN {
            get {
                return this.pINField;
            }
            set {
                this.pINField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PINSpecified {
            get {
                return this.pINFieldSpecified;
            }
            set {
                this.pINFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public unlimitedUFloat credit {
            get {
                return this.creditField;
            }
            set {
                this.creditField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string orderNo {
            get {
                return this.orderNoField;
            }
            set {
                this.orderNoField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5")]
    public partial class CardCodeList : CardCodeInfo {
        
        private string idField;
        
        private bool statusField;
        
        private string rechargesField;
        
        private unlimitedUFloat availableCreditField;
        
        private System.DateTime crDateField;
        
        private bool crDateFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger", Order=0)]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=2)]
        public string recharges {
            get {
                return this.rechargesField;
            }
            set {
                this.rechargesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public unlimitedUFloat availableCredit {
            get {
                return this.availableCreditField;
            }
            set {
                this.availableCreditField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5", Order=4)]
        public System.DateTime crDate {
            get {
                return this.crDateField;
            }
            set {
                this.crDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool crDateSpecified {
            get {
                return this.crDateFieldSpecified;
            }
            set {
                this.crDateFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5")]
    public partial class Equipments {
        
        private string uniqueIDField;
        
        private string modelField;
        
        private EquipmentsFirmware[] firmwareField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string uniqueID {
            get {
                return this.uniqueIDField;
            }
            set {
                this.uniqueIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string model {
            get {
                return this.modelField;
            }
            set {
                this.modelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("firmware", Order=2)]
        public EquipmentsFirmware[] firmware {
            get {
                return this.firmwareField;
            }
            set {
                this.firmwareField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/ExtensionData.xsd/5.2.5")]
    public partial class EquipmentsFirmware {
        
        private string uniqueIDField;
        
        private string nameField;
        
        private EquipmentsFirmwareProtocol[] protocolField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string uniqueID {
            get {
                return this.uniqueIDField;
            }
            set {
                this.uniqueIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("protocol", Order=2)]
        public EquipmentsFirmwareProtocol[] protocol {
            get {
                return this.protocolField;
            }
            set {
                this.protocolField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5")]
    public partial class SIPPreferencesInfo {
        
        private string extendedNumberField;
        
        private bool provisionField;
        
        private bool provisionFieldSpecified;
        
        private SIPPreferencesInfoDtmf dtmfField;
        
        private SIPPreferencesInfoEncryption encryptionField;
        
        private bool pBXConnectedField;
        
        private bool pBXConnectedFieldSpecified;
        
        private bool qualifyField;
        
        private bool qualifyFieldSpecified;
        
        private bool allowReInviteField;
        
        private bool allowReInviteFieldSpecified;
        
        private bool publishStatusField;
        
        private bool publishStatusFieldSpecified;
        
        private bool forceMWIField;
        
        private bool forceMWIFieldSpecified;
        
        private bool allowVirtualizationField;
        
        private bool allowVirtualizationFieldSpecified;
        
        private string[] codecsField;
        
        private object[] itemsField;
        
        private ItemsChoiceType5[] itemsElementNameField;
        
        private string descriptionField;
        
        public SIPPreferencesInfo() {
            this.dtmfField = SIPPreferencesInfoDtmf.rfc2833;
            this.encryptionField = SIPPreferencesInfoEncryption.None;
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5", Order=0)]
        public string extendedNumber {
            get {
                return this.extendedNumberField;
            }
            set {
                this.extendedNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool provision {
            get {
                return this.provisionField;
            }
            set {
                this.provisionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool provisionSpecified {
            get {
                return this.provisionFieldSpecified;
            }
            set {
                this.provisionFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        [System.ComponentModel.DefaultValueAttribute(SIPPreferencesInfoDtmf.rfc2833)]
        public SIPPreferencesInfoDtmf dtmf {
            get {
                return this.dtmfField;
            }
            set {
                this.dtmfField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        [System.ComponentModel.DefaultValueAttribute(SIPPreferencesInfoEncryption.None)]
        public SIPPreferencesInfoEncryption encryption {
            get {
                return this.encryptionField;
            }
            set {
                this.encryptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public bool PBXConnected {
            get {
                return this.pBXConnectedField;
            }
            set {
                this.pBXConnectedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PBXConnectedSpecified {
            get {
                return this.pBXConnectedFieldSpecified;
            }
            set {
                this.pBXConnectedFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool qualify {
            get {
                return this.qualifyField;
            }
            set {
                this.qualifyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool qualifySpecified {
            get {
                return this.qualifyFieldSpecified;
            }
            set {
                this.qualifyFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public bool allowReInvite {
            get {
                return this.allowReInviteField;
            }
            set {
                this.allowReInviteField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool allowReInviteSpecified {
            get {
                return this.allowReInviteFieldSpecified;
            }
            set {
                this.allowReInviteFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public bool publishStatus {
            get {
                return this.publishStatusField;
            }
            set {
                this.publishStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool publishStatusSpecified {
            get {
                return this.publishStatusFieldSpecified;
            }
            set {
                this.publishStatusFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public bool forceMWI {
            get {
                return this.forceMWIField;
            }
            set {
                this.forceMWIField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool forceMWISpecified {
            get {
                return this.forceMWIFieldSpecified;
            }
            set {
                this.forceMWIFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public bool allowVirtualization {
            get {
                return this.allowVirtualizationField;
            }
            set {
                this.allowVirtualizationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool allowVirtualizationSpecified {
            get {
                return this.allowVirtualizationFieldSpecified;
            }
            set {
                this.allowVirtualizationFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("codecs", DataType="positiveInteger", Order=10)]
        public string[] codecs {
            get {
                return this.codecsField;
            }
            set {
                this.codecsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("host", typeof(string), Order=11)]
        [System.Xml.Serialization.XmlElementAttribute("lockIP", typeof(string), Order=11)]
        [System.Xml.Serialization.XmlElementAttribute("port", typeof(string), DataType="integer", Order=11)]
        [System.Xml.Serialization.XmlElementAttribute("register", typeof(bool), Order=11)]
        [System.Xml.Serialization.XmlElementAttribute("sipTransport", typeof(SIPPreferencesInfoSipTransport), Order=11)]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ItemsElementName", Order=12)]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemsChoiceType5[] ItemsElementName {
            get {
                return this.itemsElementNameField;
            }
            set {
                this.itemsElementNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5")]
    public partial class ExtendedExtensionInfo {
        
        private string parentIDField;
        
        private string parentIdentifierField;
        
        private string parentNameField;
        
        private string firstNameField;
        
        private string lastNameField;
        
        private string templateIDField;
        
        private System.DateTime crDateField;
        
        private bool crDateFieldSpecified;
        
        private ExtendedExtensionInfoAccountFlag[] accountFlagField;
        
        private string labelField;
        
        private string extendedNumberField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger", Order=0)]
        public string parentID {
            get {
                return this.parentIDField;
            }
            set {
                this.parentIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string parentIdentifier {
            get {
                return this.parentIdentifierField;
            }
            set {
                this.parentIdentifierField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string parentName {
            get {
                return this.parentNameField;
            }
            set {
                this.parentNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string firstName {
            get {
                return this.firstNameField;
            }
            set {
                this.firstNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string lastName {
            get {
                return this.lastNameField;
            }
            set {
                this.lastNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger", Order=5)]
        public string templateID {
            get {
                return this.templateIDField;
            }
            set {
                this.templateIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5", Order=6)]
        public System.DateTime crDate {
            get {
                return this.crDateField;
            }
            set {
                this.crDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool crDateSpecified {
            get {
                return this.crDateFieldSpecified;
            }
            set {
                this.crDateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("accountFlag", Order=7)]
        public ExtendedExtensionInfoAccountFlag[] accountFlag {
            get {
                return this.accountFlagField;
            }
            set {
                this.accountFlagField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5", Order=9)]
        public string extendedNumber {
            get {
                return this.extendedNumberField;
            }
            set {
                this.extendedNumberField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5")]
    public partial class ExtensionList {
        
        private string nameField;
        
        private string firstNameField;
        
        private string lastNameField;
        
        private string labelField;
        
        private string emailField;
        
        private extensionType extensionTypeField;
        
        private bool extensionTypeFieldSpecified;
        
        private string extendedNumberField;
        
        private string identifierField;
        
        public ExtensionList() {
            this.extensionTypeField = ValdaRia.extensionType.term;
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string firstName {
            get {
                return this.firstNameField;
            }
            set {
                this.firstNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string lastName {
            get {
                return this.lastNameField;
            }
            set {
                this.lastNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string email {
            get {
                return this.emailField;
            }
            set {
                this.emailField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public extensionType extensionType {
            get {
                return this.extensionTypeField;
            }
            set {
                this.extensionTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool extensionTypeSpecified {
            get {
                return this.extensionTypeFieldSpecified;
            }
            set {
                this.extensionTypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5", Order=6)]
        public string extendedNumber {
            get {
                return this.extendedNumberField;
            }
            set {
                this.extendedNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string identifier {
            get {
                return this.identifierField;
            }
            set {
                this.identifierField = value;
            }
        }
    }
}
