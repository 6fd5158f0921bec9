namespace ValdaRia {
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.ServiceModel;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;
    using System.Threading.Tasks;
    using System.Xml;
    using System.Xml.Serialization;

[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
    public class BillingInterfaceClient : System.ServiceModel.ClientBase<BillingInterface>, BillingInterface {

        public BillingInterfaceClient() : 
                base(BillingInterfaceClient.GetDefaultBinding(), BillingInterfaceClient.GetDefaultEndpointAddress()) {
            this.Endpoint.Name = EndpointConfiguration.BillingPort.ToString();
        }

        public BillingInterfaceClient(EndpointConfiguration endpointConfiguration) : 
                base(BillingInterfaceClient.GetBindingForEndpoint(endpointConfiguration), BillingInterfaceClient.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }

        public BillingInterfaceClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(BillingInterfaceClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }

        public BillingInterfaceClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(BillingInterfaceClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }

        public BillingInterfaceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<DelChargingPackageResponse> BillingInterface.DelChargingPackageAsync(DelChargingPackageRequest request) {
            return base.Channel.DelChargingPackageAsync(request);
        }

        public System.Threading.Tasks.Task<DelChargingPackageResponse> DelChargingPackageAsync(userCredentials userCredentials, DelChargingPackage DelChargingPackage) {
            DelChargingPackageRequest inValue = new DelChargingPackageRequest();
            inValue.userCredentials = userCredentials;
            inValue.DelChargingPackage = DelChargingPackage;
            return ((BillingInterface)(this)).DelChargingPackageAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetChargingPackagesResponse1> BillingInterface.GetChargingPackagesAsync(GetChargingPackagesRequest request) {
            return base.Channel.GetChargingPackagesAsync(request);
        }

        public System.Threading.Tasks.Task<GetChargingPackagesResponse1> GetChargingPackagesAsync(userCredentials userCredentials, GetChargingPackages GetChargingPackages) {
            GetChargingPackagesRequest inValue = new GetChargingPackagesRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetChargingPackages = GetChargingPackages;
            return ((BillingInterface)(this)).GetChargingPackagesAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<EditChargingPackageResponse> BillingInterface.EditChargingPackageAsync(EditChargingPackageRequest request) {
            return base.Channel.EditChargingPackageAsync(request);
        }

        public System.Threading.Tasks.Task<EditChargingPackageResponse> EditChargingPackageAsync(userCredentials userCredentials, EditChargingPackage EditChargingPackage) {
            EditChargingPackageRequest inValue = new EditChargingPackageRequest();
            inValue.userCredentials = userCredentials;
            inValue.EditChargingPackage = EditChargingPackage;
            return ((BillingInterface)(this)).EditChargingPackageAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<DelDestinationExceptionResponse> BillingInterface.DelDestinationExceptionAsync(DelDestinationExceptionRequest request) {
            return base.Channel.DelDestinationExceptionAsync(request);
        }

        public System.Threading.Tasks.Task<DelDestinationExceptionResponse> DelDestinationExceptionAsync(userCredentials userCredentials, DelDestinationException DelDestinationException) {
            DelDestinationExceptionRequest inValue = new DelDestinationExceptionRequest();
            inValue.userCredentials = userCredentials;
            inValue.DelDestinationException = DelDestinationException;
            return ((BillingInterface)(this)).DelDestinationExceptionAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetDestinationExceptionsResponse> BillingInterface.GetDestinationExceptionsAsync(GetDestinationExceptionsRequest request) {
            return base.Channel.GetDestinationExceptionsAsync(request);
        }

        public System.Threading.Tasks.Task<GetDestinationExceptionsResponse> GetDestinationExceptionsAsync(userCredentials userCredentials, GetDestinationExceptions GetDestinationExceptions) {
            GetDestinationExceptionsRequest inValue = new GetDestinationExceptionsRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetDestinationExceptions = GetDestinationExceptions;
            return ((BillingInterface)(this)).GetDestinationExceptionsAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<EditDestinationExceptionResponse> BillingInterface.EditDestinationExceptionAsync(EditDestinationExceptionRequest request) {
            return base.Channel.EditDestinationExceptionAsync(request);
        }

        public System.Threading.Tasks.Task<EditDestinationExceptionResponse> EditDestinationExceptionAsync(userCredentials userCredentials, EditDestinationException EditDestinationException) {
            EditDestinationExceptionRequest inValue = new EditDestinationExceptionRequest();
            inValue.userCredentials = userCredentials;
            inValue.EditDestinationException = EditDestinationException;
            return ((BillingInterface)(this)).EditDestinationExceptionAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<AddDestinationExceptionResponse> BillingInterface.AddDestinationExceptionAsync(AddDestinationExceptionRequest request) {
            return base.Channel.AddDestinationExceptionAsync(request);
        }

        public System.Threading.Tasks.Task<AddDestinationExceptionResponse> AddDestinationExceptionAsync(userCredentials userCredentials, AddDestinationException AddDestinationException) {
            AddDestinationExceptionRequest inValue = new AddDestinationExceptionRequest();
            inValue.userCredentials = userCredentials;
            inValue.AddDestinationException = AddDestinationException;
            return ((BillingInterface)(this)).AddDestinationExceptionAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<AddChargingPackageResponse> BillingInterface.AddChargingPackageAsync(AddChargingPackageRequest request) {
            return base.Channel.AddChargingPackageAsync(request);
        }

        public System.Threading.Tasks.Task<AddChargingPackageResponse> AddChargingPackageAsync(userCredentials userCredentials, AddChargingPackage AddChargingPackage) {
            AddChargingPackageRequest inValue = new AddChargingPackageRequest();
            inValue.userCredentials = userCredentials;
            inValue.AddChargingPackage = AddChargingPackage;
            return ((BillingInterface)(this)).AddChargingPackageAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<AddChargingPlanResponse> BillingInterface.AddChargingPlanAsync(AddChargingPlanRequest request) {
            return base.Channel.AddChargingPlanAsync(request);
        }

        public System.Threading.Tasks.Task<AddChargingPlanResponse> AddChargingPlanAsync(userCredentials userCredentials, AddChargingPlan AddChargingPlan) {
            AddChargingPlanRequest inValue = new AddChargingPlanRequest();
            inValue.userCredentials = userCredentials;
            inValue.AddChargingPlan = AddChargingPlan;
            return ((BillingInterface)(this)).AddChargingPlanAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<EditChargingPlanResponse> BillingInterface.EditChargingPlanAsync(EditChargingPlanRequest request) {
            return base.Channel.EditChargingPlanAsync(request);
        }

        public System.Threading.Tasks.Task<EditChargingPlanResponse> EditChargingPlanAsync(userCredentials userCredentials, EditChargingPlan EditChargingPlan) {
            EditChargingPlanRequest inValue = new EditChargingPlanRequest();
            inValue.userCredentials = userCredentials;
            inValue.EditChargingPlan = EditChargingPlan;
            return ((BillingInterface)(this)).EditChargingPlanAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetChargingPlansResponse1> BillingInterface.GetChargingPlansAsync(GetChargingPlansRequest request) {
            return base.Channel.GetChargingPlansAsync(request);
        }

        public System.Threading.Tasks.Task<GetChargingPlansResponse1> GetChargingPlansAsync(userCredentials userCredentials, GetChargingPlans GetChargingPlans) {
            GetChargingPlansRequest inValue = new GetChargingPlansRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetChargingPlans = GetChargingPlans;
            return ((BillingInterface)(this)).GetChargingPlansAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetChargingPlanDetailsResponse1> BillingInterface.GetChargingPlanDetailsAsync(GetChargingPlanDetailsRequest request) {
            return base.Channel.GetChargingPlanDetailsAsync(request);
        }

        public System.Threading.Tasks.Task<GetChargingPlanDetailsResponse1> GetChargingPlanDetailsAsync(userCredentials userCredentials, GetChargingPlanDetails GetChargingPlanDetails) {
            GetChargingPlanDetailsRequest inValue = new GetChargingPlanDetailsRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetChargingPlanDetails = GetChargingPlanDetails;
            return ((BillingInterface)(this)).GetChargingPlanDetailsAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<DelChargingPlanResponse> BillingInterface.DelChargingPlanAsync(DelChargingPlanRequest request) {
            return base.Channel.DelChargingPlanAsync(request);
        }

        public System.Threading.Tasks.Task<DelChargingPlanResponse> DelChargingPlanAsync(userCredentials userCredentials, DelChargingPlan DelChargingPlan) {
            DelChargingPlanRequest inValue = new DelChargingPlanRequest();
            inValue.userCredentials = userCredentials;
            inValue.DelChargingPlan = DelChargingPlan;
            return ((BillingInterface)(this)).DelChargingPlanAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<RechargeResponse> BillingInterface.RechargeAsync(RechargeRequest request) {
            return base.Channel.RechargeAsync(request);
        }

        public System.Threading.Tasks.Task<RechargeResponse> RechargeAsync(userCredentials userCredentials, Recharge Recharge) {
            RechargeRequest inValue = new RechargeRequest();
            inValue.userCredentials = userCredentials;
            inValue.Recharge = Recharge;
            return ((BillingInterface)(this)).RechargeAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<GetRechargesResponse> BillingInterface.GetRechargesAsync(GetRechargesRequest request) {
            return base.Channel.GetRechargesAsync(request);
        }

        public System.Threading.Tasks.Task<GetRechargesResponse> GetRechargesAsync(userCredentials userCredentials, GetRecharges GetRecharges) {
            GetRechargesRequest inValue = new GetRechargesRequest();
            inValue.userCredentials = userCredentials;
            inValue.GetRecharges = GetRecharges;
            return ((BillingInterface)(this)).GetRechargesAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<DelMonthlyLimitResponse> BillingInterface.DelMonthlyLimitAsync(DelMonthlyLimitRequest request) {
            return base.Channel.DelMonthlyLimitAsync(request);
        }

        public System.Threading.Tasks.Task<DelMonthlyLimitResponse> DelMonthlyLimitAsync(userCredentials userCredentials, DelMonthlyLimit DelMonthlyLimit) {
            DelMonthlyLimitRequest inValue = new DelMonthlyLimitRequest();
            inValue.userCredentials = userCredentials;
            inValue.DelMonthlyLimit = DelMonthlyLimit;
            return ((BillingInterface)(this)).DelMonthlyLimitAsync(inValue);
        }

        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }

        public virtual System.Threading.Tasks.Task CloseAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginClose(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndClose));
        }

        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.BillingPort)) {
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
            if ((endpointConfiguration == EndpointConfiguration.BillingPort)) {
                return new System.ServiceModel.EndpointAddress("https://203.0.113.10/soap2/billing_agent.php");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }

        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return BillingInterfaceClient.GetBindingForEndpoint(EndpointConfiguration.BillingPort);
        }

        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return BillingInterfaceClient.GetEndpointAddress(EndpointConfiguration.BillingPort);
        }

        public enum EndpointConfiguration {

            BillingPort,
        }
    }

[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class AddChannelGroupRequest {
        
[System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public userCredentials userCredentials;
        
[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://4psa.com/ChannelMessages.xsd/5.2.5", Order=0)]
        public ChannelGroupInfo AddChannelGroup;
        
        public AddChannelGroupRequest() {
        }

        public AddChannelGroupRequest(userCredentials userCredentials, ChannelGroupInfo AddChannelGroup) {
            this.userCredentials = userCredentials;
            this.AddChannelGroup = AddChannelGroup;
        }
    }

[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class AddChannelGroupResponse {
        
[System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public serverInfo serverInfo;
        
[System.ServiceModel.MessageBodyMemberAttribute(Name="AddChannelGroupResponse", Namespace="http://4psa.com/ChannelMessages.xsd/5.2.5", Order=0)]
        public updateObject AddChannelGroupResponse1;
        
        public AddChannelGroupResponse() {
        }

        public AddChannelGroupResponse(serverInfo serverInfo, updateObject AddChannelGroupResponse1) {
            this.serverInfo = serverInfo;
            this.AddChannelGroupResponse1 = AddChannelGroupResponse1;
        }
    }

[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/ChannelMessages.xsd/5.2.5")]
    public class EditChannelGroup : ChannelGroupInfo {
        
        private string idField;
        
[System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/Common.xsd/5.2.5", DataType="positiveInteger", Order=0)]
        public string ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
    }

[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class EditChannelGroupRequest {
        
[System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public userCredentials userCredentials;
        
[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://4psa.com/ChannelMessages.xsd/5.2.5", Order=0)]
        public EditChannelGroup EditChannelGroup;
        
        public EditChannelGroupRequest() {
        }

        public EditChannelGroupRequest(userCredentials userCredentials, EditChannelGroup EditChannelGroup) {
            this.userCredentials = userCredentials;
            this.EditChannelGroup = EditChannelGroup;
        }
    }

[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class EditChannelGroupResponse {
        
[System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public serverInfo serverInfo;
        
[System.ServiceModel.MessageBodyMemberAttribute(Name="EditChannelGroupResponse", Namespace="http://4psa.com/ChannelMessages.xsd/5.2.5", Order=0)]
        public updateObject EditChannelGroupResponse1;
        
        public EditChannelGroupResponse() {
        }

        public EditChannelGroupResponse(serverInfo serverInfo, updateObject EditChannelGroupResponse1) {
            this.serverInfo = serverInfo;
            this.EditChannelGroupResponse1 = EditChannelGroupResponse1;
        }
    }

[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/ChannelMessages.xsd/5.2.5")]
    public class GetChannelGroups {
        
        private string channelIDField;
        
        private string filterField;
        
[System.Xml.Serialization.XmlElementAttribute(Namespace="http://4psa.com/ChannelData.xsd/5.2.5", DataType="positiveInteger", Order=0)]
        public string channelID {
            get {
                return this.channelIDField;
            }
            set {
                this.channelIDField = value;
            }
        }
        
[System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string filter {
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
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/ChannelMessages.xsd/5.2.5")]
    public class GetChannelGroupsResponse {
        
        private ChannelGroupList[] groupField;
        
        private notice[] noticeField;
        
[System.Xml.Serialization.XmlElementAttribute("group", Order=0)]
        public ChannelGroupList[] group {
            get {
                return this.groupField;
            }
            set {
                this.groupField = value;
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
    }

[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetChannelGroupsRequest {
        
[System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public userCredentials userCredentials;
        
[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://4psa.com/ChannelMessages.xsd/5.2.5", Order=0)]
        public GetChannelGroups GetChannelGroups;
        
        public GetChannelGroupsRequest() {
        }

        public GetChannelGroupsRequest(userCredentials userCredentials, GetChannelGroups GetChannelGroups) {
            this.userCredentials = userCredentials;
            this.GetChannelGroups = GetChannelGroups;
        }
    }

[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetChannelGroupsResponse1 {
        
[System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public serverInfo serverInfo;
        
[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://4psa.com/ChannelMessages.xsd/5.2.5", Order=0)]
        public GetChannelGroupsResponse GetChannelGroupsResponse;
        
        public GetChannelGroupsResponse1() {
        }

        public GetChannelGroupsResponse1(serverInfo serverInfo, GetChannelGroupsResponse GetChannelGroupsResponse) {
            this.serverInfo = serverInfo;
            this.GetChannelGroupsResponse = GetChannelGroupsResponse;
        }
    }

[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/ChannelMessages.xsd/5.2.5")]
    public class DelChannelGroupResponse : delObject {
        
        private notice[] noticeField;
        
[System.Xml.Serialization.XmlElementAttribute("notice", Namespace="http://4psa.com/Common.xsd/5.2.5", Order=0)]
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
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class DelChannelGroupRequest {
        
[System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public userCredentials userCredentials;
        
[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://4psa.com/ChannelMessages.xsd/5.2.5", Order=0)]
[System.Xml.Serialization.XmlArrayItemAttribute("ID", Namespace="http://4psa.com/Common.xsd/5.2.5", DataType="positiveInteger", IsNullable=false)]
        public string[] DelChannelGroup;
        
        public DelChannelGroupRequest() {
        }

        public DelChannelGroupRequest(userCredentials userCredentials, string[] DelChannelGroup) {
            this.userCredentials = userCredentials;
            this.DelChannelGroup = DelChannelGroup;
        }
    }

[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class DelChannelGroupResponse1 {
        
[System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public serverInfo serverInfo;
        
[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://4psa.com/ChannelMessages.xsd/5.2.5", Order=0)]
        public DelChannelGroupResponse DelChannelGroupResponse;
        
        public DelChannelGroupResponse1() {
        }

        public DelChannelGroupResponse1(serverInfo serverInfo, DelChannelGroupResponse DelChannelGroupResponse) {
            this.serverInfo = serverInfo;
            this.DelChannelGroupResponse = DelChannelGroupResponse;
        }
    }

[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/ChannelMessages.xsd/5.2.5")]
    public class GetPublicNoPoll {
        
        private string itemField;
        
        private ItemChoiceType8 itemElementNameField;
        
[System.Xml.Serialization.XmlElementAttribute("extendedNumber", typeof(string), Namespace="http://4psa.com/Common.xsd/5.2.5", Order=0)]
[System.Xml.Serialization.XmlElementAttribute("userID", typeof(string), Namespace="http://4psa.com/Common.xsd/5.2.5", DataType="positiveInteger", Order=0)]
[System.Xml.Serialization.XmlElementAttribute("userIdentifier", typeof(string), Namespace="http://4psa.com/Common.xsd/5.2.5", Order=0)]
[System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public string Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
[System.Xml.Serialization.XmlElementAttribute(Order=1)]
[System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemChoiceType8 ItemElementName {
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
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/ChannelMessages.xsd/5.2.5")]
    public class GetPublicNoPollResponse {
        
        private PublicNoSelection publicNoField;
        
        private notice[] noticeField;
        
[System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public PublicNoSelection publicNo {
            get {
                return this.publicNoField;
            }
            set {
                this.publicNoField = value;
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
    }

[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetPublicNoPollRequest {
        
[System.ServiceModel.MessageHeaderAttribute(Namespace="http://4psa.com/HeaderData.xsd/5.2.5")]
        public userCredentials userCredentials;
        
[System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://4psa.com/ChannelMessages.xsd/5.2.5", Order=0)]
        public GetPublicNoPoll GetPublicNoPoll;
        
        public GetPublicNoPollRequest() {
        }

        public GetPublicNoPollRequest(userCredentials userCredentials, GetPublicNoPoll GetPublicNoPoll) {
            this.userCredentials = userCredentials;
            this.GetPublicNoPoll = GetPublicNoPoll;
        }
    }
}
