namespace ValdaRia {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ChannelData.xsd/5.2.5")]
    public class ChannelList {
        
        private string idField;
        
        private string nameField;
        
        private ChannelListType typeField;
        
        private bool statusField;
        
        private bool paidField;
        
        private flow flowField;
        
        private bool flowFieldSpecified;
        
        private System.DateTime crDateField;
        
        public ChannelList() {
            this.typeField = ChannelListType.sip;
            this.flowField = flow.both;
        }
        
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
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        [System.ComponentModel.DefaultValueAttribute(ChannelListType.sip)]
        public ChannelListType type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public bool paid {
            get {
                return this.paidField;
            }
            set {
                this.paidField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public flow flow {
            get {
                return this.flowField;
            }
            set {
                this.flowField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool flowSpecified {
            get {
                return this.flowFieldSpecified;
            }
            set {
                this.flowFieldSpecified = value;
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
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5")]
    public class updateExtensionObject {
        
        private string[] extendedNumberField;
        
        private result resultField;
        
        private bool resultFieldSpecified;
        
        private notice[] noticeField;
        
        [System.Xml.Serialization.XmlElementAttribute("extendedNumber", Order=0)]
        public string[] extendedNumber {
            get {
                return this.extendedNumberField;
            }
            set {
                this.extendedNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public result result {
            get {
                return this.resultField;
            }
            set {
                this.resultField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool resultSpecified {
            get {
                return this.resultFieldSpecified;
            }
            set {
                this.resultFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("notice", Order=2)]
        public notice[] notice {
            get {
                return this.noticeField;
            }
            set {
                this.noticeField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5")]
    public class share {
        
        private object[] itemsField;
        
        [System.Xml.Serialization.XmlElementAttribute("ID", typeof(object), IsNullable=true, Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("everybody", typeof(bool), Order=0)]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ChannelData.xsd/5.2.5")]
    public class SIPChannelInfo {
        
        private string nameField;
        
        private string hostnameField;
        
        private string portField;
        
        private string[] inviteIPField;
        
        private string loginField;
        
        private string passwordField;
        
        private bool registerField;
        
        private bool registerFieldSpecified;
        
        private string authUsernameField;
        
        private System.Nullable<decimal> concurentCallsField;
        
        private bool paidField;
        
        private flow flowField;
        
        private bool flowFieldSpecified;
        
        private SIPChannelInfoDtmf dtmfField;
        
        private SIPChannelInfoSipTransport sipTransportField;
        
        private bool behindNATField;
        
        private decimal callerIDField;
        
        private bool callerIDFieldSpecified;
        
        private string fromUserField;
        
        private string fromDomainField;
        
        private string authExtField;
        
        private string didFromInviteField;
        
        private System.Nullable<decimal> qualifyField;
        
        private bool qualifyFieldSpecified;
        
        private decimal prefixCallsField;
        
        private bool prefixCallsFieldSpecified;
        
        private bool trustedField;
        
        private bool trustRemotePartyIDField;
        
        private bool sendRemotePartyIDField;
        
        private bool supportIceField;
        
        private SIPChannelInfoSessionTimers sessionTimersField;
        
        private string sessionExpireField;
        
        private string sessionMinExpireField;
        
        private SIPChannelInfoSessionRefresher sessionRefresherField;
        
        private string[] codecsField;
        
        private bool useMD5Field;
        
        private string notesField;
        
        private string sIPNodeField;
        
        public SIPChannelInfo() {
            this.concurentCallsField = new System.Nullable<decimal>(((decimal)(10.00M)));
            this.paidField = true;
            this.flowField = flow.both;
            this.dtmfField = SIPChannelInfoDtmf.rfc2833;
            this.sipTransportField = SIPChannelInfoSipTransport.udp;
            this.behindNATField = false;
            this.trustedField = false;
            this.trustRemotePartyIDField = false;
            this.sendRemotePartyIDField = false;
            this.supportIceField = false;
            this.sessionTimersField = SIPChannelInfoSessionTimers.Item0;
            this.sessionExpireField = "0";
            this.sessionMinExpireField = "0";
            this.sessionRefresherField = SIPChannelInfoSessionRefresher.Item0;
            this.useMD5Field = false;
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
        public string hostname {
            get {
                return this.hostnameField;
            }
            set {
                this.hostnameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=2)]
        public string port {
            get {
                return this.portField;
            }
            set {
                this.portField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("inviteIP", Order=3)]
        public string[] inviteIP {
            get {
                return this.inviteIPField;
            }
            set {
                this.inviteIPField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string login {
            get {
                return this.loginField;
            }
            set {
                this.loginField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string password {
            get {
                return this.passwordField;
            }
            set {
                this.passwordField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public bool register {
            get {
                return this.registerField;
            }
            set {
                this.registerField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool registerSpecified {
            get {
                return this.registerFieldSpecified;
            }
            set {
                this.registerFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string authUsername {
            get {
                return this.authUsernameField;
            }
            set {
                this.authUsernameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=8)]
        [System.ComponentModel.DefaultValueAttribute(typeof(decimal), "10")]
        public System.Nullable<decimal> concurentCalls {
            get {
                return this.concurentCallsField;
            }
            set {
                this.concurentCallsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool paid {
            get {
                return this.paidField;
            }
            set {
                this.paidField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public flow flow {
            get {
                return this.flowField;
            }
            set {
                this.flowField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool flowSpecified {
            get {
                return this.flowFieldSpecified;
            }
            set {
                this.flowFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        [System.ComponentModel.DefaultValueAttribute(SIPChannelInfoDtmf.rfc2833)]
        public SIPChannelInfoDtmf dtmf {
            get {
                return this.dtmfField;
            }
            set {
                this.dtmfField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        [System.ComponentModel.DefaultValueAttribute(SIPChannelInfoSipTransport.udp)]
        public SIPChannelInfoSipTransport sipTransport {
            get {
                return this.sipTransportField;
            }
            set {
                this.sipTransportField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool behindNAT {
            get {
                return this.behindNATField;
            }
            set {
                this.behindNATField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public decimal callerID {
            get {
                return this.callerIDField;
            }
            set {
                this.callerIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool callerIDSpecified {
            get {
                return this.callerIDFieldSpecified;
            }
            set {
                this.callerIDFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public string fromUser {
            get {
                return this.fromUserField;
            }
            set {
                this.fromUserField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public string fromDomain {
            get {
                return this.fromDomainField;
            }
            set {
                this.fromDomainField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public string authExt {
            get {
                return this.authExtField;
            }
            set {
                this.authExtField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public string didFromInvite {
            get {
                return this.didFromInviteField;
            }
            set {
                this.didFromInviteField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=19)]
        public System.Nullable<decimal> qualify {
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
        
        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public decimal prefixCalls {
            get {
                return this.prefixCallsField;
            }
            set {
                this.prefixCallsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool prefixCallsSpecified {
            get {
                return this.prefixCallsFieldSpecified;
            }
            set {
                this.prefixCallsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool trusted {
            get {
                return this.trustedField;
            }
            set {
                this.trustedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=22)]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool trustRemotePartyID {
            get {
                return this.trustRemotePartyIDField;
            }
            set {
                this.trustRemotePartyIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool sendRemotePartyID {
            get {
                return this.sendRemotePartyIDField;
            }
            set {
                this.sendRemotePartyIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=24)]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool supportIce {
            get {
                return this.supportIceField;
            }
            set {
                this.supportIceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=25)]
        [System.ComponentModel.DefaultValueAttribute(SIPChannelInfoSessionTimers.Item0)]
        public SIPChannelInfoSessionTimers sessionTimers {
            get {
                return this.sessionTimersField;
            }
            set {
                this.sessionTimersField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=26)]
        [System.ComponentModel.DefaultValueAttribute("0")]
        public string sessionExpire {
            get {
                return this.sessionExpireField;
            }
            set {
                this.sessionExpireField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=27)]
        [System.ComponentModel.DefaultValueAttribute("0")]
        public string sessionMinExpire {
            get {
                return this.sessionMinExpireField;
            }
            set {
                this.sessionMinExpireField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=28)]
        [System.ComponentModel.DefaultValueAttribute(SIPChannelInfoSessionRefresher.Item0)]
        public SIPChannelInfoSessionRefresher sessionRefresher {
            get {
                return this.sessionRefresherField;
            }
            set {
                this.sessionRefresherField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("codecs", DataType="positiveInteger", Order=29)]
        public string[] codecs {
            get {
                return this.codecsField;
            }
            set {
                this.codecsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=30)]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool useMD5 {
            get {
                return this.useMD5Field;
            }
            set {
                this.useMD5Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=31)]
        public string notes {
            get {
                return this.notesField;
            }
            set {
                this.notesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=32)]
        public string SIPNode {
            get {
                return this.sIPNodeField;
            }
            set {
                this.sIPNodeField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ChannelData.xsd/5.2.5")]
    public class PublicNoInfo {
        
        private string phoneNoField;
        
        private string didField;
        
        private string locationField;
        
        private float costField;
        
        private bool costFieldSpecified;
        
        private PublicNoInfoIncomingCost incomingCostField;
        
        private PublicNoInfoType typeField;
        
        public PublicNoInfo() {
            this.typeField = PublicNoInfoType.exclusive;
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string phoneNo {
            get {
                return this.phoneNoField;
            }
            set {
                this.phoneNoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string did {
            get {
                return this.didField;
            }
            set {
                this.didField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string location {
            get {
                return this.locationField;
            }
            set {
                this.locationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public float cost {
            get {
                return this.costField;
            }
            set {
                this.costField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool costSpecified {
            get {
                return this.costFieldSpecified;
            }
            set {
                this.costFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public PublicNoInfoIncomingCost incomingCost {
            get {
                return this.incomingCostField;
            }
            set {
                this.incomingCostField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        [System.ComponentModel.DefaultValueAttribute(PublicNoInfoType.exclusive)]
        public PublicNoInfoType type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/ChannelData.xsd/5.2.5")]
    public class PublicNoInfoIncomingCost {
        
        private float costField;
        
        private bool costFieldSpecified;
        
        private string intervalField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public float cost {
            get {
                return this.costField;
            }
            set {
                this.costField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool costSpecified {
            get {
                return this.costFieldSpecified;
            }
            set {
                this.costFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=1)]
        public string interval {
            get {
                return this.intervalField;
            }
            set {
                this.intervalField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ChannelData.xsd/5.2.5")]
    public class PublicNoSelection {
        
        private PublicNoSelectionAvailable[] availableField;
        
        private PublicNoSelectionAssigned[] assignedField;
        
        [System.Xml.Serialization.XmlElementAttribute("available", Order=0)]
        public PublicNoSelectionAvailable[] available {
            get {
                return this.availableField;
            }
            set {
                this.availableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("assigned", Order=1)]
        public PublicNoSelectionAssigned[] assigned {
            get {
                return this.assignedField;
            }
            set {
                this.assignedField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/ChannelData.xsd/5.2.5")]
    public class PublicNoSelectionAvailable {
        
        private string idField;
        
        private string channelField;
        
        private string externalNoField;
        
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
        public string channel {
            get {
                return this.channelField;
            }
            set {
                this.channelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string externalNo {
            get {
                return this.externalNoField;
            }
            set {
                this.externalNoField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/ChannelData.xsd/5.2.5")]
    public class PublicNoSelectionAssigned {
        
        private string idField;
        
        private string channelIDField;
        
        private string channelField;
        
        private string externalNoField;
        
        private string didField;
        
        private float costField;
        
        private bool costFieldSpecified;
        
        private string callbackExtField;
        
        private string callbackExtIDField;
        
        private flow flowField;
        
        private bool flowFieldSpecified;
        
        private System.DateTime crDateField;
        
        private bool crDateFieldSpecified;
        
        public PublicNoSelectionAssigned() {
            this.flowField = flow.both;
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger", Order=0)]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger", Order=1)]
        public string channelID {
            get {
                return this.channelIDField;
            }
            set {
                this.channelIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string channel {
            get {
                return this.channelField;
            }
            set {
                this.channelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string externalNo {
            get {
                return this.externalNoField;
            }
            set {
                this.externalNoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string did {
            get {
                return this.didField;
            }
            set {
                this.didField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public float cost {
            get {
                return this.costField;
            }
            set {
                this.costField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool costSpecified {
            get {
                return this.costFieldSpecified;
            }
            set {
                this.costFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string callbackExt {
            get {
                return this.callbackExtField;
            }
            set {
                this.callbackExtField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger", Order=7)]
        public string callbackExtID {
            get {
                return this.callbackExtIDField;
            }
            set {
                this.callbackExtIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public flow flow {
            get {
                return this.flowField;
            }
            set {
                this.flowField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool flowSpecified {
            get {
                return this.flowFieldSpecified;
            }
            set {
                this.flowFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5", Order=9)]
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ChannelData.xsd/5.2.5")]
    public class ChannelGroupList {
        
        private string idField;
        
        private string nameField;
        
        private string notesField;
        
        private string channelsField;
        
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
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string notes {
            get {
                return this.notesField;
            }
            set {
                this.notesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=3)]
        public string channels {
            get {
                return this.channelsField;
            }
            set {
                this.channelsField = value;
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ChannelData.xsd/5.2.5")]
    public class ChannelGroupInfo {
        
        private string nameField;
        
        private string notesField;
        
        private string[] channelIDField;
        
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
        public string notes {
            get {
                return this.notesField;
            }
            set {
                this.notesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("channelID", DataType="positiveInteger", Order=2)]
        public string[] channelID {
            get {
                return this.channelIDField;
            }
            set {
                this.channelIDField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="Recharge", Namespace="http://4psa.com/BillingData.xsd/5.2.5")]
    public class Recharge1 {
        
        private object[] itemsField;
        
        private RechargePlanType planTypeField;
        
        private unlimitedUFloat currentInField;
        
        private unlimitedUFloat currentOutField;
        
        private unlimitedUFloat currentOverusageField;
        
        private notice[] noticeField;
        
        private string currencyField;
        
        public Recharge1() {
            this.planTypeField = RechargePlanType.postpaid;
        }
        
        [System.Xml.Serialization.XmlElementAttribute("credit", typeof(RechargeCredit), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("limit", typeof(LimitsList), Order=0)]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        [System.ComponentModel.DefaultValueAttribute(RechargePlanType.postpaid)]
        public RechargePlanType planType {
            get {
                return this.planTypeField;
            }
            set {
                this.planTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public unlimitedUFloat currentIn {
            get {
                return this.currentInField;
            }
            set {
                this.currentInField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public unlimitedUFloat currentOut {
            get {
                return this.currentOutField;
            }
            set {
                this.currentOutField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public unlimitedUFloat currentOverusage {
            get {
                return this.currentOverusageField;
            }
            set {
                this.currentOverusageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("notice", Namespace="http://4psa.com/Common.xsd/5.2.5", Order=5)]
        public notice[] notice {
            get {
                return this.noticeField;
            }
            set {
                this.noticeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string currency {
            get {
                return this.currencyField;
            }
            set {
                this.currencyField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/BillingData.xsd/5.2.5")]
    public class RechargeCredit : CreditsList {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/BillingData.xsd/5.2.5")]
    public class CreditsList : Credits {
        
        private string creditIDField;
        
        private System.DateTime crDateField;
        
        private bool crDateFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger", Order=0)]
        public string creditID {
            get {
                return this.creditIDField;
            }
            set {
                this.creditIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5", Order=1)]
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
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CreditsList))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/BillingData.xsd/5.2.5")]
    public class Credits {
        
        private string creditInField;
        
        private string creditOutField;
        
        private string orderNoField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public string creditIn {
            get {
                return this.creditInField;
            }
            set {
                this.creditInField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string creditOut {
            get {
                return this.creditOutField;
            }
            set {
                this.creditOutField = value;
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/BillingData.xsd/5.2.5")]
    public class LimitsList : Limits {
        
        private string limitIDField;
        
        private System.DateTime crDateField;
        
        private bool crDateFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger", Order=0)]
        public string limitID {
            get {
                return this.limitIDField;
            }
            set {
                this.limitIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5", Order=1)]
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
}
