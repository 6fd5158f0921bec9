namespace ValdaRia {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5")]
    public partial class Voicemail {
        
        private bool statusField;
        
        private System.Nullable<decimal> autoDelDaysField;

        private bool autoDelDaysFieldSpecified;

        private VoicemailNotify notifyField;

        private string passwordField;

        private string exitToOperatorField;

        private bool autoAnswerField;

        private bool autoAnswerFieldSpecified;

        private string autoAnswerTimeField;

        private bool directoryField;

        private bool envelopeField;
        
        public Voicemail() {
            this.statusField = true;
            this.notifyField = VoicemailNotify.message;
            this.directoryField = false;
            this.envelopeField = false;
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public System.Nullable<decimal> autoDelDays {
            get {
                return this.autoDelDaysField;
            }
            set {
                this.autoDelDaysField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool autoDelDaysSpecified {
            get {
                return this.autoDelDaysFieldSpecified;
            }
            set {
                this.autoDelDaysFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        [System.ComponentModel.DefaultValueAttribute(VoicemailNotify.message)]
        public VoicemailNotify notify {
            get {
                return this.notifyField;
            }
            set {
                this.notifyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string password {
            get {
                return this.passwordField;
            }
            set {
                this.passwordField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string exitToOperator {
            get {
                return this.exitToOperatorField;
            }
            set {
                this.exitToOperatorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool autoAnswer {
            get {
                return this.autoAnswerField;
            }
            set {
                this.autoAnswerField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool autoAnswerSpecified {
            get {
                return this.autoAnswerFieldSpecified;
            }
            set {
                this.autoAnswerFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=6)]
        public string autoAnswerTime {
            get {
                return this.autoAnswerTimeField;
            }
            set {
                this.autoAnswerTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool directory {
            get {
                return this.directoryField;
            }
            set {
                this.directoryField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool envelope {
            get {
                return this.envelopeField;
            }
            set {
                this.envelopeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5")]
    public partial class DeviceRegistrationInfo {
        
        private string statusField;

        private System.DateTime expireField;

        private bool expireFieldSpecified;

        private string agentField;

        private string ipField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger", IsNullable=true, Order=0)]
        public string status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public System.DateTime expire {
            get {
                return this.expireField;
            }
            set {
                this.expireField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool expireSpecified {
            get {
                return this.expireFieldSpecified;
            }
            set {
                this.expireFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string agent {
            get {
                return this.agentField;
            }
            set {
                this.agentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string IP {
            get {
                return this.ipField;
            }
            set {
                this.ipField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlIncludeAttribute(typeof(IVR))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ConferenceInfo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(QueueCenterInfo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PhoneQueue))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ExtendedQueue))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PhoneTerminal))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ExtendedPhoneTerminal))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5")]
    public partial class PhoneCallerIDInfo {
        
        private PhoneCallerIDInfoSendCallerID sendCallerIDField;

        private string callerNameField;

        private PhoneCallerIDInfoSendCallerNo sendCallerNoField;

        private string callerNumberField;

        private string defaultCallerIDRefField;

        private string[] callerIDRefsField;

        private bool anonymousField;

        private bool callerIDInternalField;

        private bool callerIDInternalFieldSpecified;

        private bool callerIDOnTransferField;

        private bool sIPIdentityField;

        private bool sIPIdentityFieldSpecified;
        
        public PhoneCallerIDInfo() {
            this.sendCallerIDField = PhoneCallerIDInfoSendCallerID.Item1;
            this.sendCallerNoField = PhoneCallerIDInfoSendCallerNo.Item1;
            this.anonymousField = false;
            this.callerIDOnTransferField = false;
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        [System.ComponentModel.DefaultValueAttribute(PhoneCallerIDInfoSendCallerID.Item1)]
        public PhoneCallerIDInfoSendCallerID sendCallerID {
            get {
                return this.sendCallerIDField;
            }
            set {
                this.sendCallerIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string callerName {
            get {
                return this.callerNameField;
            }
            set {
                this.callerNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        [System.ComponentModel.DefaultValueAttribute(PhoneCallerIDInfoSendCallerNo.Item1)]
        public PhoneCallerIDInfoSendCallerNo sendCallerNo {
            get {
                return this.sendCallerNoField;
            }
            set {
                this.sendCallerNoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string callerNumber {
            get {
                return this.callerNumberField;
            }
            set {
                this.callerNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger", Order=4)]
        public string defaultCallerIDRef {
            get {
                return this.defaultCallerIDRefField;
            }
            set {
                this.defaultCallerIDRefField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("callerIDRefs", DataType="positiveInteger", Order=5)]
        public string[] callerIDRefs {
            get {
                return this.callerIDRefsField;
            }
            set {
                this.callerIDRefsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool anonymous {
            get {
                return this.anonymousField;
            }
            set {
                this.anonymousField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public bool callerIDInternal {
            get {
                return this.callerIDInternalField;
            }
            set {
                this.callerIDInternalField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool callerIDInternalSpecified {
            get {
                return this.callerIDInternalFieldSpecified;
            }
            set {
                this.callerIDInternalFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool callerIDOnTransfer {
            get {
                return this.callerIDOnTransferField;
            }
            set {
                this.callerIDOnTransferField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public bool SIPIdentity {
            get {
                return this.sIPIdentityField;
            }
            set {
                this.sIPIdentityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SIPIdentitySpecified {
            get {
                return this.sIPIdentityFieldSpecified;
            }
            set {
                this.sIPIdentityFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5")]
    public partial class IVR : PhoneCallerIDInfo {
        
        private string nameField;

        private string descriptionField;

        private string timeoutField;

        private string mohFolderField;

        private string lifetimeField;

        private IVRLifetimeExpire lifetimeExpireField;

        private string transferExtensionField;

        private string soundField;
        
        public IVR() {
            this.mohFolderField = "-1";
            this.lifetimeExpireField = IVRLifetimeExpire.hangup;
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
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=2)]
        public string timeout {
            get {
                return this.timeoutField;
            }
            set {
                this.timeoutField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=3)]
        [System.ComponentModel.DefaultValueAttribute("-1")]
        public string mohFolder {
            get {
                return this.mohFolderField;
            }
            set {
                this.mohFolderField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=4)]
        public string lifetime {
            get {
                return this.lifetimeField;
            }
            set {
                this.lifetimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        [System.ComponentModel.DefaultValueAttribute(IVRLifetimeExpire.hangup)]
        public IVRLifetimeExpire lifetimeExpire {
            get {
                return this.lifetimeExpireField;
            }
            set {
                this.lifetimeExpireField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string transferExtension {
            get {
                return this.transferExtensionField;
            }
            set {
                this.transferExtensionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string sound {
            get {
                return this.soundField;
            }
            set {
                this.soundField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5")]
    public partial class ConferenceInfo : PhoneCallerIDInfo {
        
        private bool connectionSndActiveField;

        private bool connectionSndActiveFieldSpecified;

        private string connectionSndField;

        private string sizeField;

        private ConferenceInfoRecord recordField;

        private unlimitedUInt storageField;

        private bool mohActiveField;

        private bool mohActiveFieldSpecified;

        private string mohFolderField;

        private bool closeField;

        private bool closeFieldSpecified;

        private bool announceExtensionCountField;

        private bool announceExtensionCountFieldSpecified;

        private bool announceExtensionField;

        private bool announceExtensionFieldSpecified;
        
        public ConferenceInfo() {
            this.recordField = ConferenceInfoRecord.Item0;
            this.mohFolderField = "-1";
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool connectionSndActive {
            get {
                return this.connectionSndActiveField;
            }
            set {
                this.connectionSndActiveField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool connectionSndActiveSpecified {
            get {
                return this.connectionSndActiveFieldSpecified;
            }
            set {
                this.connectionSndActiveFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string connectionSnd {
            get {
                return this.connectionSndField;
            }
            set {
                this.connectionSndField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=2)]
        public string size {
            get {
                return this.sizeField;
            }
            set {
                this.sizeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        [System.ComponentModel.DefaultValueAttribute(ConferenceInfoRecord.Item0)]
        public ConferenceInfoRecord record {
            get {
                return this.recordField;
            }
            set {
                this.recordField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public unlimitedUInt storage {
            get {
                return this.storageField;
            }
            set {
                this.storageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool mohActive {
            get {
                return this.mohActiveField;
            }
            set {
                this.mohActiveField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool mohActiveSpecified {
            get {
                return this.mohActiveFieldSpecified;
            }
            set {
                this.mohActiveFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=6)]
        [System.ComponentModel.DefaultValueAttribute("-1")]
        public string mohFolder {
            get {
                return this.mohFolderField;
            }
            set {
                this.mohFolderField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public bool close {
            get {
                return this.closeField;
            }
            set {
                this.closeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool closeSpecified {
            get {
                return this.closeFieldSpecified;
            }
            set {
                this.closeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public bool announceExtensionCount {
            get {
                return this.announceExtensionCountField;
            }
            set {
                this.announceExtensionCountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool announceExtensionCountSpecified {
            get {
                return this.announceExtensionCountFieldSpecified;
            }
            set {
                this.announceExtensionCountFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public bool announceExtension {
            get {
                return this.announceExtensionField;
            }
            set {
                this.announceExtensionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool announceExtensionSpecified {
            get {
                return this.announceExtensionFieldSpecified;
            }
            set {
                this.announceExtensionFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5")]
    public partial class QueueCenterInfo : PhoneCallerIDInfo {
        
        private string connectionSndField;

        private bool connectionSndActiveField;

        private bool connectionSndActiveFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string connectionSnd {
            get {
                return this.connectionSndField;
            }
            set {
                this.connectionSndField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool connectionSndActive {
            get {
                return this.connectionSndActiveField;
            }
            set {
                this.connectionSndActiveField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool connectionSndActiveSpecified {
            get {
                return this.connectionSndActiveFieldSpecified;
            }
            set {
                this.connectionSndActiveFieldSpecified = value;
            }
        }
    }

    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ExtendedQueue))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5")]
    public partial class PhoneQueue : PhoneCallerIDInfo {
        
        private string nameField;

        private unlimitedUInt sizeField;

        private PhoneQueueDistribution distributionField;

        private System.Nullable<decimal> waitForField;

        private System.Nullable<decimal> serviceField;

        private bool serviceFieldSpecified;

        private bool recordField;

        private bool recordFieldSpecified;

        private unlimitedUInt recordStorageField;

        private string agentMaxRingsField;

        private string callBetweenField;

        private string delayForField;

        private string pickupAnnounceSndField;

        private bool reportWaitTimeField;

        private bool reportWaitTimeFieldSpecified;

        private bool restartTimerField;

        private bool restartTimerFieldSpecified;

        private bool welcomeSndActiveField;

        private bool welcomeSndActiveFieldSpecified;

        private string welcomeSndField;

        private queueAnnounceOption announcePositionField;

        private queueAnnounceOption announceHoldTimeField;

        private queueAnnounceOption announceWaitField;

        private string announceWaitMinField;

        private string announceWaitMaxField;

        private string announcePosFreqField;

        private string periodicAnnounceFreqField;

        private string exitToExtensionField;

        private bool reconnectField;

        private bool reconnectFieldSpecified;

        private string reconnectTimeField;

        private string musicOnHoldFolderField;

        private string thereAreSndField;

        private string holdTimeSndField;

        private string youAreNextSndField;

        private string thankYouSndField;

        private string callsWaitingSndField;

        private string reportHoldSndField;

        private string periodicAnnounceSndField;

        private string secondSndField;

        private string minuteSndField;

        private bool timeoutStatusField;

        private bool timeoutStatusFieldSpecified;

        private string timeoutField;

        private string timeoutParamField;

        private PhoneQueueAllowCalls allowCallsField;

        private bool allowCallsFieldSpecified;

        private bool emptyStatusField;

        private bool emptyStatusFieldSpecified;

        private string emptyTransferField;

        private PhoneQueueDropCalls dropCallsField;

        private bool dropCallsFieldSpecified;

        private bool unavailableStatusField;

        private bool unavailableStatusFieldSpecified;

        private string unavailableTransferField;

        private bool disconnectSndActiveField;

        private bool disconnectSndActiveFieldSpecified;

        private string disconnectSndField;
        
        public PhoneQueue() {
            this.distributionField = PhoneQueueDistribution.ringall;
            this.waitForField = new System.Nullable<decimal>(new decimal(2000, 0, 0, false, ((byte)(2))));
            this.agentMaxRingsField = "20";
            this.callBetweenField = "30";
            this.delayForField = "0";
            this.musicOnHoldFolderField = "-1";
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
        public unlimitedUInt size {
            get {
                return this.sizeField;
            }
            set {
                this.sizeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        [System.ComponentModel.DefaultValueAttribute(PhoneQueueDistribution.ringall)]
        public PhoneQueueDistribution distribution {
            get {
                return this.distributionField;
            }
            set {
                this.distributionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=3)]
        [System.ComponentModel.DefaultValueAttribute(typeof(decimal), "20")]
        public System.Nullable<decimal> waitFor {
            get {
                return this.waitForField;
            }
            set {
                this.waitForField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
        public System.Nullable<decimal> service {
            get {
                return this.serviceField;
            }
            set {
                this.serviceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool serviceSpecified {
            get {
                return this.serviceFieldSpecified;
            }
            set {
                this.serviceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool record {
            get {
                return this.recordField;
            }
            set {
                this.recordField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool recordSpecified {
            get {
                return this.recordFieldSpecified;
            }
            set {
                this.recordFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public unlimitedUInt recordStorage {
            get {
                return this.recordStorageField;
            }
            set {
                this.recordStorageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=7)]
        [System.ComponentModel.DefaultValueAttribute("20")]
        public string agentMaxRings {
            get {
                return this.agentMaxRingsField;
            }
            set {
                this.agentMaxRingsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", IsNullable=true, Order=8)]
        [System.ComponentModel.DefaultValueAttribute("30")]
        public string callBetween {
            get {
                return this.callBetweenField;
            }
            set {
                this.callBetweenField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=9)]
        [System.ComponentModel.DefaultValueAttribute("0")]
        public string delayFor {
            get {
                return this.delayForField;
            }
            set {
                this.delayForField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public string pickupAnnounceSnd {
            get {
                return this.pickupAnnounceSndField;
            }
            set {
                this.pickupAnnounceSndField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public bool reportWaitTime {
            get {
                return this.reportWaitTimeField;
            }
            set {
                this.reportWaitTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool reportWaitTimeSpecified {
            get {
                return this.reportWaitTimeFieldSpecified;
            }
            set {
                this.reportWaitTimeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public bool restartTimer {
            get {
                return this.restartTimerField;
            }
            set {
                this.restartTimerField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool restartTimerSpecified {
            get {
                return this.restartTimerFieldSpecified;
            }
            set {
                this.restartTimerFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public bool welcomeSndActive {
            get {
                return this.welcomeSndActiveField;
            }
            set {
                this.welcomeSndActiveField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool welcomeSndActiveSpecified {
            get {
                return this.welcomeSndActiveFieldSpecified;
            }
            set {
                this.welcomeSndActiveFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public string welcomeSnd {
            get {
                return this.welcomeSndField;
            }
            set {
                this.welcomeSndField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public queueAnnounceOption announcePosition {
            get {
                return this.announcePositionField;
            }
            set {
                this.announcePositionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public queueAnnounceOption announceHoldTime {
            get {
                return this.announceHoldTimeField;
            }
            set {
                this.announceHoldTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public queueAnnounceOption announceWait {
            get {
                return this.announceWaitField;
            }
            set {
                this.announceWaitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=18)]
        public string announceWaitMin {
            get {
                return this.announceWaitMinField;
            }
            set {
                this.announceWaitMinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=19)]
        public string announceWaitMax {
            get {
                return this.announceWaitMaxField;
            }
            set {
                this.announceWaitMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=20)]
        public string announcePosFreq {
            get {
                return this.announcePosFreqField;
            }
            set {
                this.announcePosFreqField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=21)]
        public string periodicAnnounceFreq {
            get {
                return this.periodicAnnounceFreqField;
            }
            set {
                this.periodicAnnounceFreqField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=22)]
        public string exitToExtension {
            get {
                return this.exitToExtensionField;
            }
            set {
                this.exitToExtensionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public bool reconnect {
            get {
                return this.reconnectField;
            }
            set {
                this.reconnectField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool reconnectSpecified {
            get {
                return this.reconnectFieldSpecified;
            }
            set {
                this.reconnectFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger", Order=24)]
        public string reconnectTime {
            get {
                return this.reconnectTimeField;
            }
            set {
                this.reconnectTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=25)]
        [System.ComponentModel.DefaultValueAttribute("-1")]
        public string musicOnHoldFolder {
            get {
                return this.musicOnHoldFolderField;
            }
            set {
                this.musicOnHoldFolderField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=26)]
        public string thereAreSnd {
            get {
                return this.thereAreSndField;
            }
            set {
                this.thereAreSndField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=27)]
        public string holdTimeSnd {
            get {
                return this.holdTimeSndField;
            }
            set {
                this.holdTimeSndField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=28)]
        public string youAreNextSnd {
            get {
                return this.youAreNextSndField;
            }
            set {
                this.youAreNextSndField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=29)]
        public string thankYouSnd {
            get {
                return this.thankYouSndField;
            }
            set {
                this.thankYouSndField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=30)]
        public string callsWaitingSnd {
            get {
                return this.callsWaitingSndField;
            }
            set {
                this.callsWaitingSndField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=31)]
        public string reportHoldSnd {
            get {
                return this.reportHoldSndField;
            }
            set {
                this.reportHoldSndField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=32)]
        public string periodicAnnounceSnd {
            get {
                return this.periodicAnnounceSndField;
            }
            set {
                this.periodicAnnounceSndField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=33)]
        public string secondSnd {
            get {
                return this.secondSndField;
            }
            set {
                this.secondSndField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=34)]
        public string minuteSnd {
            get {
                return this.minuteSndField;
            }
            set {
                this.minuteSndField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=35)]
        public bool timeoutStatus {
            get {
                return this.timeoutStatusField;
            }
            set {
                this.timeoutStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool timeoutStatusSpecified {
            get {
                return this.timeoutStatusFieldSpecified;
            }
            set {
                this.timeoutStatusFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=36)]
        public string timeout {
            get {
                return this.timeoutField;
            }
            set {
                this.timeoutField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=37)]
        public string timeoutParam {
            get {
                return this.timeoutParamField;
            }
            set {
                this.timeoutParamField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=38)]
        public PhoneQueueAllowCalls allowCalls {
            get {
                return this.allowCallsField;
            }
            set {
                this.allowCallsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool allowCallsSpecified {
            get {
                return this.allowCallsFieldSpecified;
            }
            set {
                this.allowCallsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=39)]
        public bool emptyStatus {
            get {
                return this.emptyStatusField;
            }
            set {
                this.emptyStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool emptyStatusSpecified {
            get {
                return this.emptyStatusFieldSpecified;
            }
            set {
                this.emptyStatusFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=40)]
        public string emptyTransfer {
            get {
                return this.emptyTransferField;
            }
            set {
                this.emptyTransferField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=41)]
        public PhoneQueueDropCalls dropCalls {
            get {
                return this.dropCallsField;
            }
            set {
                this.dropCallsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dropCallsSpecified {
            get {
                return this.dropCallsFieldSpecified;
            }
            set {
                this.dropCallsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=42)]
        public bool unavailableStatus {
            get {
                return this.unavailableStatusField;
            }
            set {
                this.unavailableStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool unavailableStatusSpecified {
            get {
                return this.unavailableStatusFieldSpecified;
            }
            set {
                this.unavailableStatusFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=43)]
        public string unavailableTransfer {
            get {
                return this.unavailableTransferField;
            }
            set {
                this.unavailableTransferField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=44)]
        public bool disconnectSndActive {
            get {
                return this.disconnectSndActiveField;
            }
            set {
                this.disconnectSndActiveField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool disconnectSndActiveSpecified {
            get {
                return this.disconnectSndActiveFieldSpecified;
            }
            set {
                this.disconnectSndActiveFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=45)]
        public string disconnectSnd {
            get {
                return this.disconnectSndField;
            }
            set {
                this.disconnectSndField = value;
            }
        }
    }
}
