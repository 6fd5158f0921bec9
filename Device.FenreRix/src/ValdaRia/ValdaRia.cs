namespace ValdaRia
{
    using System.Xml.Serialization;
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
    public class userCredentials {
        
        private string accessTokenField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string accessToken {
            get {
                return this.accessTokenField;
            }
            set {
                this.accessTokenField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/AccountData.xsd/5.2.5")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AccountPLInfo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OrganizationPLInfo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ServiceProviderPLInfo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UserPLInfo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RelativeAccountPLInfo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RelativeOrganizationPLInfo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RelativeServiceProviderPLInfo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RelativeUserPLInfo))]
    public class CommonPL {
        
        private bool extensionManagField;

        private bool extensionManagFieldSpecified;
        
        private bool extFeatureManagField;

        private bool extFeatureManagFieldSpecified;
        
        private bool sipManagField;

        private bool sipManagFieldSpecified;

        private bool sipTrunkingManagField;

        private bool sipTrunkingManagFieldSpecified;

        private bool soundManagField;

        private bool soundManagFieldSpecified;

        private bool numberManagField;

        private bool numberManagFieldSpecified;

        private bool callAPIManagField;

        private bool callAPIManagFieldSpecified;

        private bool callerIDManagField;

        private bool callerIDManagFieldSpecified;

        private CommonPLProvisionManag provisionManagField;
        
        private object itemField;
        
        public CommonPL() {
            this.provisionManagField = CommonPLProvisionManag.Item0;
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool extensionManag {
            get {
                return this.extensionManagField;
            }
            set {
                this.extensionManagField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool extensionManagSpecified {
            get {
                return this.extensionManagFieldSpecified;
            }
            set {
                this.extensionManagFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool extFeatureManag {
            get {
                return this.extFeatureManagField;
            }
            set {
                this.extFeatureManagField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool extFeatureManagSpecified {
            get {
                return this.extFeatureManagFieldSpecified;
            }
            set {
                this.extFeatureManagFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool sipManag {
            get {
                return this.sipManagField;
            }
            set {
                this.sipManagField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool sipManagSpecified {
            get {
                return this.sipManagFieldSpecified;
            }
            set {
                this.sipManagFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool sipTrunkingManag {
            get {
                return this.sipTrunkingManagField;
            }
            set {
                this.sipTrunkingManagField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool sipTrunkingManagSpecified {
            get {
                return this.sipTrunkingManagFieldSpecified;
            }
            set {
                this.sipTrunkingManagFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public bool soundManag {
            get {
                return this.soundManagField;
            }
            set {
                this.soundManagField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool soundManagSpecified {
            get {
                return this.soundManagFieldSpecified;
            }
            set {
                this.soundManagFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool numberManag {
            get {
                return this.numberManagField;
            }
            set {
                this.numberManagField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool numberManagSpecified {
            get {
                return this.numberManagFieldSpecified;
            }
            set {
                this.numberManagFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public bool callAPIManag {
            get {
                return this.callAPIManagField;
            }
            set {
                this.callAPIManagField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool callAPIManagSpecified {
            get {
                return this.callAPIManagFieldSpecified;
            }
            set {
                this.callAPIManagFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public bool callerIDManag {
            get {
                return this.callerIDManagField;
            }
            set {
                this.callerIDManagField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool callerIDManagSpecified {
            get {
                return this.callerIDManagFieldSpecified;
            }
            set {
                this.callerIDManagFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        [System.ComponentModel.DefaultValueAttribute(CommonPLProvisionManag.Item0)]
        public CommonPLProvisionManag provisionManag {
            get {
                return this.provisionManagField;
            }
            set {
                this.provisionManagField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("accountExpire", typeof(unlimitedDate), Order=9)]
        [System.Xml.Serialization.XmlElementAttribute("accountExpireDays", typeof(unlimitedUInt), Order=9)]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5")]
    public class unlimitedDate {
        
        private bool unlimitedField;
        
        private System.DateTime valueField;
        
        public unlimitedDate() {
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
        
        [System.Xml.Serialization.XmlTextAttribute(DataType="date")]
        public System.DateTime Value {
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5")]
    public class unlimitedUInt {
        
        private bool unlimitedField;
        
        private uint valueField;
        
        public unlimitedUInt() {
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
        public uint Value {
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/AccountData.xsd/5.2.5")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OrganizationPLInfo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ServiceProviderPLInfo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UserPLInfo))]
    public class AccountPLInfo : CommonPL {
        
        private unlimitedUInt phoneExtMaxField;
        
        private unlimitedUInt queueExtMaxField;
        
        private unlimitedUInt ivrExtMaxField;
        
        private unlimitedUInt voicemailExtMaxField;
        
        private unlimitedUInt queuecenterExtMaxField;
        
        private unlimitedUInt confExtMaxField;
        
        private unlimitedUInt callbackExtMaxField;
        
        private unlimitedUInt callbackCallerIDMaxField;
        
        private unlimitedUInt callCardExtMaxField;
        
        private unlimitedUInt callCardCodesMaxField;
        
        private unlimitedUInt intercomExtMaxField;
        
        private unlimitedUInt concurentCallsField;
        
        private unlimitedUInt concurentInternalCallsField;
        
        private unlimitedUInt queueMembersMaxField;
        
        private unlimitedUInt concurentText2SpeechField;
        
        private unlimitedUInt mailboxMaxField;
        
        private unlimitedUInt storageField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public unlimitedUInt phoneExtMax {
            get {
                return this.phoneExtMaxField;
            }
            set {
                this.phoneExtMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public unlimitedUInt queueExtMax {
            get {
                return this.queueExtMaxField;
            }
            set {
                this.queueExtMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public unlimitedUInt ivrExtMax {
            get {
                return this.ivrExtMaxField;
            }
            set {
                this.ivrExtMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public unlimitedUInt voicemailExtMax {
            get {
                return this.voicemailExtMaxField;
            }
            set {
                this.voicemailExtMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public unlimitedUInt queuecenterExtMax {
            get {
                return this.queuecenterExtMaxField;
            }
            set {
                this.queuecenterExtMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public unlimitedUInt confExtMax {
            get {
                return this.confExtMaxField;
            }
            set {
                this.confExtMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public unlimitedUInt callbackExtMax {
            get {
                return this.callbackExtMaxField;
            }
            set {
                this.callbackExtMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public unlimitedUInt callbackCallerIDMax {
            get {
                return this.callbackCallerIDMaxField;
            }
            set {
                this.callbackCallerIDMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public unlimitedUInt callCardExtMax {
            get {
                return this.callCardExtMaxField;
            }
            set {
                this.callCardExtMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public unlimitedUInt callCardCodesMax {
            get {
                return this.callCardCodesMaxField;
            }
            set {
                this.callCardCodesMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public unlimitedUInt intercomExtMax {
            get {
                return this.intercomExtMaxField;
            }
            set {
                this.intercomExtMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public unlimitedUInt concurentCalls {
            get {
                return this.concurentCallsField;
            }
            set {
                this.concurentCallsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public unlimitedUInt concurentInternalCalls {
            get {
                return this.concurentInternalCallsField;
            }
            set {
                this.concurentInternalCallsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public unlimitedUInt queueMembersMax {
            get {
                return this.queueMembersMaxField;
            }
            set {
                this.queueMembersMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public unlimitedUInt concurentText2Speech {
            get {
                return this.concurentText2SpeechField;
            }
            set {
                this.concurentText2SpeechField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public unlimitedUInt mailboxMax {
            get {
                return this.mailboxMaxField;
            }
            set {
                this.mailboxMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public unlimitedUInt storage {
            get {
                return this.storageField;
            }
            set {
                this.storageField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/OrganizationData.xsd/5.2.5")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ServiceProviderPLInfo))]
    public class OrganizationPLInfo : AccountPLInfo {
        
        private bool permsManagField;

        private bool permsManagFieldSpecified;
        
        private bool chargingPlanManagField;

        private bool chargingPlanManagFieldSpecified;
        
        private unlimitedUInt userMaxField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool permsManag {
            get {
                return this.permsManagField;
            }
            set {
                this.permsManagField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool permsManagSpecified {
            get {
                return this.permsManagFieldSpecified;
            }
            set {
                this.permsManagFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool chargingPlanManag {
            get {
                return this.chargingPlanManagField;
            }
            set {
                this.chargingPlanManagField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool chargingPlanManagSpecified {
            get {
                return this.chargingPlanManagFieldSpecified;
            }
            set {
                this.chargingPlanManagFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public unlimitedUInt userMax {
            get {
                return this.userMaxField;
            }
            set {
                this.userMaxField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ServiceProviderData.xsd/5.2.5")]
    public class ServiceProviderPLInfo : OrganizationPLInfo {
        
        private bool organizationManagField;

        private bool organizationManagFieldSpecified;
        
        private bool stackedManagField;

        private bool stackedManagFieldSpecified;
        
        private unlimitedUInt organizationMaxField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool organizationManag {
            get {
                return this.organizationManagField;
            }
            set {
                this.organizationManagField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool organizationManagSpecified {
            get {
                return this.organizationManagFieldSpecified;
            }
            set {
                this.organizationManagFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool stackedManag {
            get {
                return this.stackedManagField;
            }
            set {
                this.stackedManagField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool stackedManagSpecified {
            get {
                return this.stackedManagFieldSpecified;
            }
            set {
                this.stackedManagFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public unlimitedUInt organizationMax {
            get {
                return this.organizationMaxField;
            }
            set {
                this.organizationMaxField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/UserData.xsd/5.2.5")]
    public class UserPLInfo : AccountPLInfo {
        
        private bool multiUserField;

        private bool multiUserFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool multiUser {
            get {
                return this.multiUserField;
            }
            set {
                this.multiUserField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool multiUserSpecified {
            get {
                return this.multiUserFieldSpecified;
            }
            set {
                this.multiUserFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/AccountData.xsd/5.2.5")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RelativeOrganizationPLInfo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RelativeServiceProviderPLInfo))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RelativeUserPLInfo))]
    public class RelativeAccountPLInfo : CommonPL {
        
        private limit phoneExtMaxField;
        
        private limit queueExtMaxField;
        
        private limit ivrExtMaxField;
        
        private limit voicemailExtMaxField;
        
        private limit queuecenterExtMaxField;
        
        private limit confExtMaxField;
        
        private limit callbackExtMaxField;
        
        private limit callbackCallerIDMaxField;
        
        private limit callCardExtMaxField;
        
        private limit callCardCodesMaxField;
        
        private limit intercomExtMaxField;
        
        private limit concurentCallsField;
        
        private limit concurentInternalCallsField;
        
        private limit queueMembersMaxField;
        
        private limit concurentText2SpeechField;
        
        private limit mailboxMaxField;
        
        private limit storageField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public limit phoneExtMax {
            get {
                return this.phoneExtMaxField;
            }
            set {
                this.phoneExtMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public limit queueExtMax {
            get {
                return this.queueExtMaxField;
            }
            set {
                this.queueExtMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public limit ivrExtMax {
            get {
                return this.ivrExtMaxField;
            }
            set {
                this.ivrExtMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public limit voicemailExtMax {
            get {
                return this.voicemailExtMaxField;
            }
            set {
                this.voicemailExtMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public limit queuecenterExtMax {
            get {
                return this.queuecenterExtMaxField;
            }
            set {
                this.queuecenterExtMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public limit confExtMax {
            get {
                return this.confExtMaxField;
            }
            set {
                this.confExtMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public limit callbackExtMax {
            get {
                return this.callbackExtMaxField;
            }
            set {
                this.callbackExtMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public limit callbackCallerIDMax {
            get {
                return this.callbackCallerIDMaxField;
            }
            set {
                this.callbackCallerIDMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public limit callCardExtMax {
            get {
                return this.callCardExtMaxField;
            }
            set {
                this.callCardExtMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public limit callCardCodesMax {
            get {
                return this.callCardCodesMaxField;
            }
            set {
                this.callCardCodesMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public limit intercomExtMax {
            get {
                return this.intercomExtMaxField;
            }
            set {
                this.intercomExtMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public limit concurentCalls {
            get {
                return this.concurentCallsField;
            }
            set {
                this.concurentCallsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public limit concurentInternalCalls {
            get {
                return this.concurentInternalCallsField;
            }
            set {
                this.concurentInternalCallsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public limit queueMembersMax {
            get {
                return this.queueMembersMaxField;
            }
            set {
                this.queueMembersMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public limit concurentText2Speech {
            get {
                return this.concurentText2SpeechField;
            }
            set {
                this.concurentText2SpeechField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public limit mailboxMax {
            get {
                return this.mailboxMaxField;
            }
            set {
                this.mailboxMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public limit storage {
            get {
                return this.storageField;
            }
            set {
                this.storageField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5")]
    public class limit {
        
        private object itemField;
        
        private ItemChoiceType11 itemElementNameField;
        
        [System.Xml.Serialization.XmlElementAttribute("decrease", typeof(string), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("increase", typeof(string), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("unlimited", typeof(bool), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("value", typeof(string), DataType="integer", Order=0)]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemChoiceType11 ItemElementName {
            get {
                return this.itemElementNameField;
            }
            set {
                this.itemElementNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/OrganizationData.xsd/5.2.5")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RelativeServiceProviderPLInfo))]
    public class RelativeOrganizationPLInfo : RelativeAccountPLInfo {
        
        private bool permsManagField;

        private bool permsManagFieldSpecified;
        
        private bool chargingPlanManagField;

        private bool chargingPlanManagFieldSpecified;
        
        private limit userMaxField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool permsManag {
            get {
                return this.permsManagField;
            }
            set {
                this.permsManagField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool permsManagSpecified {
            get {
                return this.permsManagFieldSpecified;
            }
            set {
                this.permsManagFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool chargingPlanManag {
            get {
                return this.chargingPlanManagField;
            }
            set {
                this.chargingPlanManagField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool chargingPlanManagSpecified {
            get {
                return this.chargingPlanManagFieldSpecified;
            }
            set {
                this.chargingPlanManagFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public limit userMax {
            get {
                return this.userMaxField;
            }
            set {
                this.userMaxField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ServiceProviderData.xsd/5.2.5")]
    public class RelativeServiceProviderPLInfo : RelativeOrganizationPLInfo {
        
        private bool organizationManagField;

        private bool organizationManagFieldSpecified;
        
        private bool stackedManagField;

        private bool stackedManagFieldSpecified;
        
        private limit organizationMaxField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool organizationManag {
            get {
                return this.organizationManagField;
            }
            set {
                this.organizationManagField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool organizationManagSpecified {
            get {
                return this.organizationManagFieldSpecified;
            }
            set {
                this.organizationManagFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool stackedManag {
            get {
                return this.stackedManagField;
            }
            set {
                this.stackedManagField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool stackedManagSpecified {
            get {
                return this.stackedManagFieldSpecified;
            }
            set {
                this.stackedManagFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public limit organizationMax {
            get {
                return this.organizationMaxField;
            }
            set {
                this.organizationMaxField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/UserData.xsd/5.2.5")]
    public class RelativeUserPLInfo : RelativeAccountPLInfo {
        
        private bool multiUserField;

        private bool multiUserFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool multiUser {
            get {
                return this.multiUserField;
            }
            set {
                this.multiUserField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool multiUserSpecified {
            get {
                return this.multiUserFieldSpecified;
            }
            set {
                this.multiUserFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/OrganizationData.xsd/5.2.5")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UserList))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ServiceProviderList))]
    public class OrganizationList {
        
        private string idField;
        
        private string nameField;
        
        private string firstNameField;
        
        private string lastNameField;
        
        private string loginField;
        
        private string emailField;
        
        private string companyField;
        
        private string templateIDField;
        
        private string identifierField;
        
        private string scopeField;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5", DataType="positiveInteger", Order=0)]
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
        public string firstName {
            get {
                return this.firstNameField;
            }
            set {
                this.firstNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string lastName {
            get {
                return this.lastNameField;
            }
            set {
                this.lastNameField = value;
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
        public string email {
            get {
                return this.emailField;
            }
            set {
                this.emailField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string company {
            get {
                return this.companyField;
            }
            set {
                this.companyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/AccountData.xsd/5.2.5", DataType="positiveInteger", Order=7)]
        public string templateID {
            get {
                return this.templateIDField;
            }
            set {
                this.templateIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5", Order=8)]
        public string identifier {
            get {
                return this.identifierField;
            }
            set {
                this.identifierField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5", Order=9)]
        public string scope {
            get {
                return this.scopeField;
            }
            set {
                this.scopeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/UserData.xsd/5.2.5")]
    public class UserList : OrganizationList {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://4psa.com/ServiceProviderData.xsd/5.2.5")]
    public class ServiceProviderList : OrganizationList {
    }
}
