namespace ValdaRia {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5")]
    public partial class SetFaxCenter : FaxCenter {
        
        private string extendedNumberField;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5", Order=0)]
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
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetFaxCenterRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public userCredentials userCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5", Order=0)]
        public SetFaxCenter SetFaxCenter;
        
        public SetFaxCenterRequest() {
        }
        
        public SetFaxCenterRequest(userCredentials userCredentials, SetFaxCenter SetFaxCenter) {
            this.userCredentials = userCredentials;
            this.SetFaxCenter = SetFaxCenter;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetFaxCenterResponse {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public serverInfo serverInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetFaxCenterResponse", Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5", Order=0)]
        public updateObject SetFaxCenterResponse1;
        
        public SetFaxCenterResponse() {
        }
        
        public SetFaxCenterResponse(serverInfo serverInfo, updateObject SetFaxCenterResponse1) {
            this.serverInfo = serverInfo;
            this.SetFaxCenterResponse1 = SetFaxCenterResponse1;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5")]
    public partial class GetFaxCenterSettings {
        
        private string extendedNumberField;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5", Order=0)]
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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5")]
    public partial class GetFaxCenterSettingsResponse : FaxCenter {
        
        private string extendedNumberField;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5", Order=0)]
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
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetFaxCenterSettingsRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public userCredentials userCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5", Order=0)]
        public GetFaxCenterSettings GetFaxCenterSettings;
        
        public GetFaxCenterSettingsRequest() {
        }
        
        public GetFaxCenterSettingsRequest(userCredentials userCredentials, GetFaxCenterSettings GetFaxCenterSettings) {
            this.userCredentials = userCredentials;
            this.GetFaxCenterSettings = GetFaxCenterSettings;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetFaxCenterSettingsResponse1 {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public serverInfo serverInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5", Order=0)]
        public GetFaxCenterSettingsResponse GetFaxCenterSettingsResponse;
        
        public GetFaxCenterSettingsResponse1() {
        }
        
        public GetFaxCenterSettingsResponse1(serverInfo serverInfo, GetFaxCenterSettingsResponse GetFaxCenterSettingsResponse) {
            this.serverInfo = serverInfo;
            this.GetFaxCenterSettingsResponse = GetFaxCenterSettingsResponse;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5")]
    public partial class AssignQueueAgent {
        
        private string extendedNumberField;
        
        private string agentExtendedNumberField;
        
        private string penaltyField;
        
        private bool supervisorField;
        
        private bool supervisorFieldSpecified;
        
        private bool authField;
        
        private bool authFieldSpecified;
        
        private string pINField;
        
        public AssignQueueAgent() {
            this.penaltyField = "0";
            this.supervisorField = false;
            this.authField = false;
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
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5", Order=1)]
        public string agentExtendedNumber {
            get {
                return this.agentExtendedNumberField;
            }
            set {
                this.agentExtendedNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5", DataType="integer", Order=2)]
        public string penalty {
            get {
                return this.penaltyField;
            }
            set {
                this.penaltyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5", Order=3)]
        public bool supervisor {
            get {
                return this.supervisorField;
            }
            set {
                this.supervisorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool supervisorSpecified {
            get {
                return this.supervisorFieldSpecified;
            }
            set {
                this.supervisorFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5", Order=4)]
        public bool auth {
            get {
                return this.authField;
            }
            set {
                this.authField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool authSpecified {
            get {
                return this.authFieldSpecified;
            }
            set {
                this.authFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string PIN {
            get {
                return this.pINField;
            }
            set {
                this.pINField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AssignQueueAgentRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public userCredentials userCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5", Order=0)]
        public AssignQueueAgent AssignQueueAgent;
        
        public AssignQueueAgentRequest() {
        }
        
        public AssignQueueAgentRequest(userCredentials userCredentials, AssignQueueAgent AssignQueueAgent) {
            this.userCredentials = userCredentials;
            this.AssignQueueAgent = AssignQueueAgent;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AssignQueueAgentResponse {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public serverInfo serverInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AssignQueueAgentResponse", Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5", Order=0)]
        public updateExtensionObject AssignQueueAgentResponse1;
        
        public AssignQueueAgentResponse() {
        }
        
        public AssignQueueAgentResponse(serverInfo serverInfo, updateExtensionObject AssignQueueAgentResponse1) {
            this.serverInfo = serverInfo;
            this.AssignQueueAgentResponse1 = AssignQueueAgentResponse1;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5")]
    public partial class UnassignQueueAgent {
        
        private string[] extendedNumberField;
        
        private string queueExtendedNumberField;
        
        [System.Xml.Serialization.XmlElementAttribute("extendedNumber", Namespace="http://4psa.com/Common.xsd/5.2.5", Order=0)]
        public string[] extendedNumber {
            get {
                return this.extendedNumberField;
            }
            set {
                this.extendedNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5", Order=1)]
        public string queueExtendedNumber {
            get {
                return this.queueExtendedNumberField;
            }
            set {
                this.queueExtendedNumberField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UnassignQueueAgentRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public userCredentials userCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5", Order=0)]
        public UnassignQueueAgent UnassignQueueAgent;
        
        public UnassignQueueAgentRequest() {
        }
        
        public UnassignQueueAgentRequest(userCredentials userCredentials, UnassignQueueAgent UnassignQueueAgent) {
            this.userCredentials = userCredentials;
            this.UnassignQueueAgent = UnassignQueueAgent;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UnassignQueueAgentResponse {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public serverInfo serverInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="UnassignQueueAgentResponse", Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5", Order=0)]
        public updateExtensionObject UnassignQueueAgentResponse1;
        
        public UnassignQueueAgentResponse() {
        }
        
        public UnassignQueueAgentResponse(serverInfo serverInfo, updateExtensionObject UnassignQueueAgentResponse1) {
            this.serverInfo = serverInfo;
            this.UnassignQueueAgentResponse1 = UnassignQueueAgentResponse1;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5")]
    public partial class SetQueueAgent {
        
        private string extendedNumberField;
        
        private string agentExtendedNumberField;
        
        private bool supervisorField;
        
        private string penaltyField;
        
        public SetQueueAgent() {
            this.supervisorField = false;
            this.penaltyField = "0";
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
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5", Order=1)]
        public string agentExtendedNumber {
            get {
                return this.agentExtendedNumberField;
            }
            set {
                this.agentExtendedNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5", Order=2)]
        public bool supervisor {
            get {
                return this.supervisorField;
            }
            set {
                this.supervisorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5", DataType="integer", Order=3)]
        public string penalty {
            get {
                return this.penaltyField;
            }
            set {
                this.penaltyField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetQueueAgentRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public userCredentials userCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5", Order=0)]
        public SetQueueAgent SetQueueAgent;
        
        public SetQueueAgentRequest() {
        }
        
        public SetQueueAgentRequest(userCredentials userCredentials, SetQueueAgent SetQueueAgent) {
            this.userCredentials = userCredentials;
            this.SetQueueAgent = SetQueueAgent;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetQueueAgentResponse {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public serverInfo serverInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetQueueAgentResponse", Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5", Order=0)]
        public updateExtensionObject SetQueueAgentResponse1;
        
        public SetQueueAgentResponse() {
        }
        
        public SetQueueAgentResponse(serverInfo serverInfo, updateExtensionObject SetQueueAgentResponse1) {
            this.serverInfo = serverInfo;
            this.SetQueueAgentResponse1 = SetQueueAgentResponse1;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5")]
    public partial class AssignQueueRemoteAgent : RemoteAgent {
        
        private string pINField;
        
        private bool authField;
        
        private bool authFieldSpecified;
        
        private string extendedNumberField;
        
        public AssignQueueRemoteAgent() {
            this.authField = false;
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string PIN {
            get {
                return this.pINField;
            }
            set {
                this.pINField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5", Order=1)]
        public bool auth {
            get {
                return this.authField;
            }
            set {
                this.authField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool authSpecified {
            get {
                return this.authFieldSpecified;
            }
            set {
                this.authFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5", Order=2)]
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
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AssignQueueRemoteAgentRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public userCredentials userCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5", Order=0)]
        public AssignQueueRemoteAgent AssignQueueRemoteAgent;
        
        public AssignQueueRemoteAgentRequest() {
        }
        
        public AssignQueueRemoteAgentRequest(userCredentials userCredentials, AssignQueueRemoteAgent AssignQueueRemoteAgent) {
            this.userCredentials = userCredentials;
            this.AssignQueueRemoteAgent = AssignQueueRemoteAgent;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class AssignQueueRemoteAgentResponse {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public serverInfo serverInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AssignQueueRemoteAgentResponse", Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5", Order=0)]
        public updateExtensionObject AssignQueueRemoteAgentResponse1;
        
        public AssignQueueRemoteAgentResponse() {
        }
        
        public AssignQueueRemoteAgentResponse(serverInfo serverInfo, updateExtensionObject AssignQueueRemoteAgentResponse1) {
            this.serverInfo = serverInfo;
            this.AssignQueueRemoteAgentResponse1 = AssignQueueRemoteAgentResponse1;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5")]
    public partial class SetQueueRemoteAgent : RemoteAgent {
        
        private string extendedNumberField;
        
        private bool authField;
        
        private bool authFieldSpecified;
        
        private string pINField;
        
        public SetQueueRemoteAgent() {
            this.authField = false;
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
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5", Order=1)]
        public bool auth {
            get {
                return this.authField;
            }
            set {
                this.authField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool authSpecified {
            get {
                return this.authFieldSpecified;
            }
            set {
                this.authFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string PIN {
            get {
                return this.pINField;
            }
            set {
                this.pINField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetQueueRemoteAgentRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public userCredentials userCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5", Order=0)]
        public SetQueueRemoteAgent SetQueueRemoteAgent;
        
        public SetQueueRemoteAgentRequest() {
        }
        
        public SetQueueRemoteAgentRequest(userCredentials userCredentials, SetQueueRemoteAgent SetQueueRemoteAgent) {
            this.userCredentials = userCredentials;
            this.SetQueueRemoteAgent = SetQueueRemoteAgent;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetQueueRemoteAgentResponse {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public serverInfo serverInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetQueueRemoteAgentResponse", Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5", Order=0)]
        public updateExtensionObject SetQueueRemoteAgentResponse1;
        
        public SetQueueRemoteAgentResponse() {
        }
        
        public SetQueueRemoteAgentResponse(serverInfo serverInfo, updateExtensionObject SetQueueRemoteAgentResponse1) {
            this.serverInfo = serverInfo;
            this.SetQueueRemoteAgentResponse1 = SetQueueRemoteAgentResponse1;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5")]
    public partial class SetQueueMember {
        
        private string extendedNumberField;
        
        private bool authField;
        
        private string pINField;
        
        public SetQueueMember() {
            this.authField = false;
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
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/ExtensionData.xsd/5.2.5", Order=1)]
        public bool auth {
            get {
                return this.authField;
            }
            set {
                this.authField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string PIN {
            get {
                return this.pINField;
            }
            set {
                this.pINField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetQueueMemberRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public userCredentials userCredentials;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5", Order=0)]
        public SetQueueMember SetQueueMember;
        
        public SetQueueMemberRequest() {
        }
        
        public SetQueueMemberRequest(userCredentials userCredentials, SetQueueMember SetQueueMember) {
            this.userCredentials = userCredentials;
            this.SetQueueMember = SetQueueMember;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetQueueMemberResponse {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public serverInfo serverInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetQueueMemberResponse", Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5", Order=0)]
        public updateExtensionObject SetQueueMemberResponse1;
        
        public SetQueueMemberResponse() {
        }
        
        public SetQueueMemberResponse(serverInfo serverInfo, updateExtensionObject SetQueueMemberResponse1) {
            this.serverInfo = serverInfo;
            this.SetQueueMemberResponse1 = SetQueueMemberResponse1;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5")]
    public partial class GetQueueAgents {
        
        private string extendedNumberField;
        
        private GetQueueAgentsFilter filterField;
        
        public GetQueueAgents() {
            this.filterField = GetQueueAgentsFilter.all;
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
        [System.ComponentModel.DefaultValueAttribute(GetQueueAgentsFilter.all)]
        public GetQueueAgentsFilter filter {
            get {
                return this.filterField;
            }
            set {
                this.filterField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5")]
    public partial class GetQueueAgentsResponse {
        
        private GetQueueAgentsResponseLocalAgents[] localAgentsField;
        
        private notice[] noticeField;
        
        private RemoteAgent[] remoteAgentsField;
        
        [System.Xml.Serialization.XmlElementAttribute("localAgents", Order=0)]
        public GetQueueAgentsResponseLocalAgents[] localAgents {
            get {
                return this.localAgentsField;
            }
            set {
                this.localAgentsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("notice", Namespace="http://4psa.com/Common.xsd/5.2.5", Order=1)]
        public notice[] notice {
            get {
                return this.noticeField;
            }
            set {
                this.noticeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("remoteAgents", Order=2)]
        public RemoteAgent[] remoteAgents {
            get {
                return this.remoteAgentsField;
            }
            set {
                this.remoteAgentsField = value;
            }
        }
    }
}
