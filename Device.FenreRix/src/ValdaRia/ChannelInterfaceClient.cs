namespace ValdaRia {
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    public partial class ChannelInterfaceClient : System.ServiceModel.ClientBase<ValdaRia.ChannelInterface>, ValdaRia.ChannelInterface {
        
        /// <remarks/>
        public ChannelInterfaceClient() : 
                base(ChannelInterfaceClient.GetDefaultBinding(), ChannelInterfaceClient.GetDefaultEndpointAddress()) {
            this.Endpoint.Name = EndpointConfiguration.ChannelPort.ToString();
        }
        
        /// <remarks/>
        public ChannelInterfaceClient(EndpointConfiguration endpointConfiguration) : 
                base(ChannelInterfaceClient.GetBindingForEndpoint(endpointConfiguration), ChannelInterfaceClient.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        /// <remarks/>
        public ChannelInterfaceClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(ChannelInterfaceClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        /// <remarks/>
        public ChannelInterfaceClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(ChannelInterfaceClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        /// <remarks/>
        public ChannelInterfaceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.AddChannelGroupResponse> ValdaRia.ChannelInterface.AddChannelGroupAsync(ValdaRia.AddChannelGroupRequest request) {
            return base.Channel.AddChannelGroupAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.AddChannelGroupResponse> AddChannelGroupAsync(ValdaRia.userCredentials userCredentials, ValdaRia.ChannelGroupInfo AddChannelGroup) {
            ValdaRia.AddChannelGroupRequest inValue = new ValdaRia.AddChannelGroupRequest();
            inValue.userCredentials = userCredentials;
            inValue.AddChannelGroup = AddChannelGroup;
            return ((ValdaRia.ChannelInterface)(this)).AddChannelGroupAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.EditChannelGroupResponse> ValdaRia.ChannelInterface.EditChannelGroupAsync(ValdaRia.EditChannelGroupRequest request) {
            return base.Channel.EditChannelGroupAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.EditChannelGroupResponse> EditChannelGroupAsync(ValdaRia.userCredentials userCredentials, ValdaRia.EditChannelGroup EditChannelGroup) {
            ValdaRia.EditChannelGroupRequest inValue = new ValdaRia.EditChannelGroupRequest();
            inValue.userCredentials = userCredentials;
            inValue.EditChannelGroup = EditChannelGroup;
            return ((ValdaRia.ChannelInterface)(this)).EditChannelGroupAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.GetChannelGroupsResponse1> ValdaRia.ChannelInterface.GetChannelGroupsAsync(ValdaRia.GetChannelGroupsRequest request) {
            return base.Channel.GetChannelGroupsAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.GetChannelGroupsResponse1> GetChannelGroupsAsync(ValdaRia.userCredentials userCredentials, ValdaRia.GetChannelGroups GetChannelGroups) {
            ValdaRia.GetChannelGroupsRequest inValue = new ValdaRia.GetChannelGroupsRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetChannelGroups = GetChannelGroups;
            return ((ValdaRia.ChannelInterface)(this)).GetChannelGroupsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.DelChannelGroupResponse1> ValdaRia.ChannelInterface.DelChannelGroupAsync(ValdaRia.DelChannelGroupRequest request) {
            return base.Channel.DelChannelGroupAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.DelChannelGroupResponse1> DelChannelGroupAsync(ValdaRia.userCredentials userCredentials, string[] DelChannelGroup) {
            ValdaRia.DelChannelGroupRequest inValue = new ValdaRia.DelChannelGroupRequest();
            inValue.userCredentials = userCredentials;
            inValue.DelChannelGroup = DelChannelGroup;
            return ((ValdaRia.ChannelInterface)(this)).DelChannelGroupAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.GetPublicNoPollResponse1> ValdaRia.ChannelInterface.GetPublicNoPollAsync(ValdaRia.GetPublicNoPollRequest request) {
            return base.Channel.GetPublicNoPollAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.GetPublicNoPollResponse1> GetPublicNoPollAsync(ValdaRia.userCredentials userCredentials, ValdaRia.GetPublicNoPoll GetPublicNoPoll) {
            ValdaRia.GetPublicNoPollRequest inValue = new ValdaRia.GetPublicNoPollRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetPublicNoPoll = GetPublicNoPoll;
            return ((ValdaRia.ChannelInterface)(this)).GetPublicNoPollAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.AssignPublicNoResponse1> ValdaRia.ChannelInterface.AssignPublicNoAsync(ValdaRia.AssignPublicNoRequest request) {
            return base.Channel.AssignPublicNoAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.AssignPublicNoResponse1> AssignPublicNoAsync(ValdaRia.userCredentials userCredentials, ValdaRia.AssignPublicNo AssignPublicNo) {
            ValdaRia.AssignPublicNoRequest inValue = new ValdaRia.AssignPublicNoRequest();
            inValue.userCredentials = userCredentials;
            inValue.AssignPublicNo = AssignPublicNo;
            return ((ValdaRia.ChannelInterface)(this)).AssignPublicNoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.UnassignPublicNoResponse1> ValdaRia.ChannelInterface.UnassignPublicNoAsync(ValdaRia.UnassignPublicNoRequest request) {
            return base.Channel.UnassignPublicNoAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.UnassignPublicNoResponse1> UnassignPublicNoAsync(ValdaRia.userCredentials userCredentials, ValdaRia.UnassignPublicNo UnassignPublicNo) {
            ValdaRia.UnassignPublicNoRequest inValue = new ValdaRia.UnassignPublicNoRequest();
            inValue.userCredentials = userCredentials;
            inValue.UnassignPublicNo = UnassignPublicNo;
            return ((ValdaRia.ChannelInterface)(this)).UnassignPublicNoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.AddPublicNoResponse> ValdaRia.ChannelInterface.AddPublicNoAsync(ValdaRia.AddPublicNoRequest request) {
            return base.Channel.AddPublicNoAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.AddPublicNoResponse> AddPublicNoAsync(ValdaRia.userCredentials userCredentials, ValdaRia.AddPublicNoPublicNo[] AddPublicNo) {
            ValdaRia.AddPublicNoRequest inValue = new ValdaRia.AddPublicNoRequest();
            inValue.userCredentials = userCredentials;
            inValue.AddPublicNo = AddPublicNo;
            return ((ValdaRia.ChannelInterface)(this)).AddPublicNoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.EditPublicNoResponse> ValdaRia.ChannelInterface.EditPublicNoAsync(ValdaRia.EditPublicNoRequest request) {
            return base.Channel.EditPublicNoAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.EditPublicNoResponse> EditPublicNoAsync(ValdaRia.userCredentials userCredentials, ValdaRia.EditPublicNo EditPublicNo) {
            ValdaRia.EditPublicNoRequest inValue = new ValdaRia.EditPublicNoRequest();
            inValue.userCredentials = userCredentials;
            inValue.EditPublicNo = EditPublicNo;
            return ((ValdaRia.ChannelInterface)(this)).EditPublicNoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.AddChannelResponse> ValdaRia.ChannelInterface.AddChannelAsync(ValdaRia.AddChannelRequest request) {
            return base.Channel.AddChannelAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.AddChannelResponse> AddChannelAsync(ValdaRia.userCredentials userCredentials, ValdaRia.AddChannel AddChannel) {
            ValdaRia.AddChannelRequest inValue = new ValdaRia.AddChannelRequest();
            inValue.userCredentials = userCredentials;
            inValue.AddChannel = AddChannel;
            return ((ValdaRia.ChannelInterface)(this)).AddChannelAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.EditChannelResponse> ValdaRia.ChannelInterface.EditChannelAsync(ValdaRia.EditChannelRequest request) {
            return base.Channel.EditChannelAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.EditChannelResponse> EditChannelAsync(ValdaRia.userCredentials userCredentials, ValdaRia.EditChannel EditChannel) {
            ValdaRia.EditChannelRequest inValue = new ValdaRia.EditChannelRequest();
            inValue.userCredentials = userCredentials;
            inValue.EditChannel = EditChannel;
            return ((ValdaRia.ChannelInterface)(this)).EditChannelAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.GetCodecsResponse1> ValdaRia.ChannelInterface.GetCodecsAsync(ValdaRia.GetCodecsRequest request) {
            return base.Channel.GetCodecsAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.GetCodecsResponse1> GetCodecsAsync(ValdaRia.userCredentials userCredentials, ValdaRia.GetCodecs GetCodecs) {
            ValdaRia.GetCodecsRequest inValue = new ValdaRia.GetCodecsRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetCodecs = GetCodecs;
            return ((ValdaRia.ChannelInterface)(this)).GetCodecsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.GetChannelGroupPollResponse1> ValdaRia.ChannelInterface.GetChannelGroupPollAsync(ValdaRia.GetChannelGroupPollRequest request) {
            return base.Channel.GetChannelGroupPollAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.GetChannelGroupPollResponse1> GetChannelGroupPollAsync(ValdaRia.userCredentials userCredentials, ValdaRia.GetChannelGroupPoll GetChannelGroupPoll) {
            ValdaRia.GetChannelGroupPollRequest inValue = new ValdaRia.GetChannelGroupPollRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetChannelGroupPoll = GetChannelGroupPoll;
            return ((ValdaRia.ChannelInterface)(this)).GetChannelGroupPollAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.GetChannelsResponse1> ValdaRia.ChannelInterface.GetChannelsAsync(ValdaRia.GetChannelsRequest request) {
            return base.Channel.GetChannelsAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.GetChannelsResponse1> GetChannelsAsync(ValdaRia.userCredentials userCredentials, ValdaRia.GetChannels GetChannels) {
            ValdaRia.GetChannelsRequest inValue = new ValdaRia.GetChannelsRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetChannels = GetChannels;
            return ((ValdaRia.ChannelInterface)(this)).GetChannelsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.GetPublicNoResponse1> ValdaRia.ChannelInterface.GetPublicNoAsync(ValdaRia.GetPublicNoRequest request) {
            return base.Channel.GetPublicNoAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.GetPublicNoResponse1> GetPublicNoAsync(ValdaRia.userCredentials userCredentials, ValdaRia.GetPublicNo GetPublicNo) {
            ValdaRia.GetPublicNoRequest inValue = new ValdaRia.GetPublicNoRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetPublicNo = GetPublicNo;
            return ((ValdaRia.ChannelInterface)(this)).GetPublicNoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.DelChannelResponse> ValdaRia.ChannelInterface.DelChannelAsync(ValdaRia.DelChannelRequest request) {
            return base.Channel.DelChannelAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.DelChannelResponse> DelChannelAsync(ValdaRia.userCredentials userCredentials, string[] DelChannel) {
            ValdaRia.DelChannelRequest inValue = new ValdaRia.DelChannelRequest();
            inValue.userCredentials = userCredentials;
            inValue.DelChannel = DelChannel;
            return ((ValdaRia.ChannelInterface)(this)).DelChannelAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.DelPublicNoResponse> ValdaRia.ChannelInterface.DelPublicNoAsync(ValdaRia.DelPublicNoRequest request) {
            return base.Channel.DelPublicNoAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.DelPublicNoResponse> DelPublicNoAsync(ValdaRia.userCredentials userCredentials, string[] DelPublicNo) {
            ValdaRia.DelPublicNoRequest inValue = new ValdaRia.DelPublicNoRequest();
            inValue.userCredentials = userCredentials;
            inValue.DelPublicNo = DelPublicNo;
            return ((ValdaRia.ChannelInterface)(this)).DelPublicNoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.AddCallRulesOutGroupResponse> ValdaRia.ChannelInterface.AddCallRulesOutGroupAsync(ValdaRia.AddCallRulesOutGroupRequest request) {
            return base.Channel.AddCallRulesOutGroupAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.AddCallRulesOutGroupResponse> AddCallRulesOutGroupAsync(ValdaRia.userCredentials userCredentials, ValdaRia.RoutingRuleGroupInfo AddCallRulesOutGroup) {
            ValdaRia.AddCallRulesOutGroupRequest inValue = new ValdaRia.AddCallRulesOutGroupRequest();
            inValue.userCredentials = userCredentials;
            inValue.AddCallRulesOutGroup = AddCallRulesOutGroup;
            return ((ValdaRia.ChannelInterface)(this)).AddCallRulesOutGroupAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.GetCallRulesOutGroupResponse1> ValdaRia.ChannelInterface.GetCallRulesOutGroupAsync(ValdaRia.GetCallRulesOutGroupRequest request) {
            return base.Channel.GetCallRulesOutGroupAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.GetCallRulesOutGroupResponse1> GetCallRulesOutGroupAsync(ValdaRia.userCredentials userCredentials, ValdaRia.GetCallRulesOutGroup GetCallRulesOutGroup) {
            ValdaRia.GetCallRulesOutGroupRequest inValue = new ValdaRia.GetCallRulesOutGroupRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetCallRulesOutGroup = GetCallRulesOutGroup;
            return ((ValdaRia.ChannelInterface)(this)).GetCallRulesOutGroupAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.DelCallRulesOutGroupResponse> ValdaRia.ChannelInterface.DelCallRulesOutGroupAsync(ValdaRia.DelCallRulesOutGroupRequest request) {
            return base.Channel.DelCallRulesOutGroupAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.DelCallRulesOutGroupResponse> DelCallRulesOutGroupAsync(ValdaRia.userCredentials userCredentials, string[] DelCallRulesOutGroup) {
            ValdaRia.DelCallRulesOutGroupRequest inValue = new ValdaRia.DelCallRulesOutGroupRequest();
            inValue.userCredentials = userCredentials;
            inValue.DelCallRulesOutGroup = DelCallRulesOutGroup;
            return ((ValdaRia.ChannelInterface)(this)).DelCallRulesOutGroupAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.EditCallRulesOutGroupResponse> ValdaRia.ChannelInterface.EditCallRulesOutGroupAsync(ValdaRia.EditCallRulesOutGroupRequest request) {
            return base.Channel.EditCallRulesOutGroupAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.EditCallRulesOutGroupResponse> EditCallRulesOutGroupAsync(ValdaRia.userCredentials userCredentials, ValdaRia.EditCallRulesOutGroup EditCallRulesOutGroup) {
            ValdaRia.EditCallRulesOutGroupRequest inValue = new ValdaRia.EditCallRulesOutGroupRequest();
            inValue.userCredentials = userCredentials;
            inValue.EditCallRulesOutGroup = EditCallRulesOutGroup;
            return ((ValdaRia.ChannelInterface)(this)).EditCallRulesOutGroupAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.AddCallRulesOutResponse> ValdaRia.ChannelInterface.AddCallRulesOutAsync(ValdaRia.AddCallRulesOutRequest request) {
            return base.Channel.AddCallRulesOutAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.AddCallRulesOutResponse> AddCallRulesOutAsync(ValdaRia.userCredentials userCredentials, ValdaRia.AddCallRulesOut AddCallRulesOut) {
            ValdaRia.AddCallRulesOutRequest inValue = new ValdaRia.AddCallRulesOutRequest();
            inValue.userCredentials = userCredentials;
            inValue.AddCallRulesOut = AddCallRulesOut;
            return ((ValdaRia.ChannelInterface)(this)).AddCallRulesOutAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.GetCallRulesOutResponse1> ValdaRia.ChannelInterface.GetCallRulesOutAsync(ValdaRia.GetCallRulesOutRequest request) {
            return base.Channel.GetCallRulesOutAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.GetCallRulesOutResponse1> GetCallRulesOutAsync(ValdaRia.userCredentials userCredentials, ValdaRia.GetCallRulesOut GetCallRulesOut) {
            ValdaRia.GetCallRulesOutRequest inValue = new ValdaRia.GetCallRulesOutRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetCallRulesOut = GetCallRulesOut;
            return ((ValdaRia.ChannelInterface)(this)).GetCallRulesOutAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<ValdaRia.DelCallRulesOutResponse> ValdaRia.ChannelInterface.DelCallRulesOutAsync(ValdaRia.DelCallRulesOutRequest request) {
            return base.Channel.DelCallRulesOutAsync(request);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ValdaRia.DelCallRulesOutResponse> DelCallRulesOutAsync(ValdaRia.userCredentials userCredentials, ValdaRia.DelCallRulesOut DelCallRulesOut) {
            ValdaRia.DelCallRulesOutRequest inValue = new ValdaRia.DelCallRulesOutRequest();
            inValue.userCredentials = userCredentials;
            inValue.DelCallRulesOut = DelCallRulesOut;
            return ((ValdaRia.ChannelInterface)(this)).DelCallRulesOutAsync(inValue);
        }
        
        /// <remarks/>
        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        /// <remarks/>
        public virtual System.Threading.Tasks.Task CloseAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginClose(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndClose));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.ChannelPort)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.ChannelPort)) {
                return new System.ServiceModel.EndpointAddress("https://203.0.113.10/soap2/channel_agent.php");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return ChannelInterfaceClient.GetBindingForEndpoint(EndpointConfiguration.ChannelPort);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return ChannelInterfaceClient.GetEndpointAddress(EndpointConfiguration.ChannelPort);
        }
        
        /// <remarks/>
        public enum EndpointConfiguration {
            
            /// <remarks/>
            ChannelPort,
        }
    }
}
