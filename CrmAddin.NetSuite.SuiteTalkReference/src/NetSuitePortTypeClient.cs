namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    public class NetSuitePortTypeClient : System.ServiceModel.ClientBase<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType>, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType {
        
        public NetSuitePortTypeClient() : 
                base(NetSuitePortTypeClient.GetDefaultBinding(), NetSuitePortTypeClient.GetDefaultEndpointAddress()) {
            this.Endpoint.Name = EndpointConfiguration.NetSuitePort.ToString();
        }
        
        public NetSuitePortTypeClient(EndpointConfiguration endpointConfiguration) : 
                base(NetSuitePortTypeClient.GetBindingForEndpoint(endpointConfiguration), NetSuitePortTypeClient.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public NetSuitePortTypeClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(NetSuitePortTypeClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public NetSuitePortTypeClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(NetSuitePortTypeClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public NetSuitePortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.changePasswordResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.changePasswordAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.changePasswordRequest request) {
            return base.Channel.changePasswordAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.changePasswordResponse> changePasswordAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ChangePassword changePassword) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.changePasswordRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.changePasswordRequest();
            inValue.passport = passport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.changePassword = changePassword;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).changePasswordAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.changeEmailResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.changeEmailAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.changeEmailRequest request) {
            return base.Channel.changeEmailAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.changeEmailResponse> changeEmailAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ChangeEmail changeEmail) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.changeEmailRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.changeEmailRequest();
            inValue.passport = passport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.changeEmail = changeEmail;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).changeEmailAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.addResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.addAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.addRequest request) {
            return base.Channel.addAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.addResponse> addAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Record record) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.addRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.addRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.record = record;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).addAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.deleteResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.deleteAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.deleteRequest request) {
            return base.Channel.deleteAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.deleteResponse> deleteAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.BaseRef baseRef, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DeletionReason deletionReason) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.deleteRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.deleteRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.baseRef = baseRef;
            inValue.deletionReason = deletionReason;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).deleteAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.searchResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.searchAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.searchRequest request) {
            return base.Channel.searchAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.searchResponse> searchAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchPreferences searchPreferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchRecord searchRecord) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.searchRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.searchRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.searchPreferences = searchPreferences;
            inValue.searchRecord = searchRecord;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).searchAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.searchMoreWithIdResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.searchMoreWithIdAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.searchMoreWithIdRequest request) {
            return base.Channel.searchMoreWithIdAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.searchMoreWithIdResponse> searchMoreWithIdAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchPreferences searchPreferences, string searchId, int pageIndex) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.searchMoreWithIdRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.searchMoreWithIdRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.searchPreferences = searchPreferences;
            inValue.searchId = searchId;
            inValue.pageIndex = pageIndex;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).searchMoreWithIdAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.updateResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.updateAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.updateRequest request) {
            return base.Channel.updateAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.updateResponse> updateAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Record record) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.updateRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.updateRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.record = record;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).updateAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.upsertResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.upsertAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.upsertRequest request) {
            return base.Channel.upsertAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.upsertResponse> upsertAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Record record) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.upsertRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.upsertRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.record = record;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).upsertAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.addListResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.addListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.addListRequest request) {
            return base.Channel.addListAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.addListResponse> addListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Record[] record) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.addListRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.addListRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.record = record;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).addListAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.deleteListResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.deleteListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.deleteListRequest request) {
            return base.Channel.deleteListAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.deleteListResponse> deleteListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.BaseRef[] baseRef, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DeletionReason deletionReason) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.deleteListRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.deleteListRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.baseRef = baseRef;
            inValue.deletionReason = deletionReason;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).deleteListAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.updateListResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.updateListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.updateListRequest request) {
            return base.Channel.updateListAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.updateListResponse> updateListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Record[] record) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.updateListRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.updateListRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.record = record;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).updateListAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.upsertListResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.upsertListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.upsertListRequest request) {
            return base.Channel.upsertListAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.upsertListResponse> upsertListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Record[] record) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.upsertListRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.upsertListRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.record = record;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).upsertListAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.getAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getRequest request) {
            return base.Channel.getAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getResponse> getAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.BaseRef baseRef) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.baseRef = baseRef;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).getAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getListResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.getListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getListRequest request) {
            return base.Channel.getListAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getListResponse> getListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.BaseRef[] baseRef) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getListRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getListRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.baseRef = baseRef;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).getListAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getAllResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.getAllAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getAllRequest request) {
            return base.Channel.getAllAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getAllResponse> getAllAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.GetAllRecord record) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getAllRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getAllRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.record = record;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).getAllAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getSavedSearchResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.getSavedSearchAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getSavedSearchRequest request) {
            return base.Channel.getSavedSearchAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getSavedSearchResponse> getSavedSearchAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.GetSavedSearchRecord record) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getSavedSearchRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getSavedSearchRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.record = record;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).getSavedSearchAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getCustomizationIdResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.getCustomizationIdAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getCustomizationIdRequest request) {
            return base.Channel.getCustomizationIdAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getCustomizationIdResponse> getCustomizationIdAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.CustomizationType customizationType, bool includeInactives) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getCustomizationIdRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getCustomizationIdRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.customizationType = customizationType;
            inValue.includeInactives = includeInactives;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).getCustomizationIdAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.initializeResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.initializeAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.initializeRequest request) {
            return base.Channel.initializeAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.initializeResponse> initializeAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.InitializeRecord initializeRecord) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.initializeRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.initializeRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.initializeRecord = initializeRecord;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).initializeAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.initializeListResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.initializeListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.initializeListRequest request) {
            return base.Channel.initializeListAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.initializeListResponse> initializeListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.InitializeRecord[] initializeRecord) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.initializeListRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.initializeListRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.initializeRecord = initializeRecord;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).initializeListAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getSelectValueResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.getSelectValueAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getSelectValueRequest request) {
            return base.Channel.getSelectValueAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getSelectValueResponse> getSelectValueAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.GetSelectValueFieldDescription fieldDescription, int pageIndex) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getSelectValueRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getSelectValueRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.fieldDescription = fieldDescription;
            inValue.pageIndex = pageIndex;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).getSelectValueAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getItemAvailabilityResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.getItemAvailabilityAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getItemAvailabilityRequest request) {
            return base.Channel.getItemAvailabilityAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getItemAvailabilityResponse> getItemAvailabilityAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ItemAvailabilityFilter itemAvailabilityFilter) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getItemAvailabilityRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getItemAvailabilityRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.itemAvailabilityFilter = itemAvailabilityFilter;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).getItemAvailabilityAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getBudgetExchangeRateResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.getBudgetExchangeRateAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getBudgetExchangeRateRequest request) {
            return base.Channel.getBudgetExchangeRateAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getBudgetExchangeRateResponse> getBudgetExchangeRateAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.BudgetExchangeRateFilter budgetExchangeRateFilter) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getBudgetExchangeRateRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getBudgetExchangeRateRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.budgetExchangeRateFilter = budgetExchangeRateFilter;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).getBudgetExchangeRateAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getCurrencyRateResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.getCurrencyRateAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getCurrencyRateRequest request) {
            return base.Channel.getCurrencyRateAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getCurrencyRateResponse> getCurrencyRateAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.CurrencyRateFilter currencyRateFilter) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getCurrencyRateRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getCurrencyRateRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.currencyRateFilter = currencyRateFilter;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).getCurrencyRateAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getDataCenterUrlsResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.getDataCenterUrlsAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getDataCenterUrlsRequest request) {
            return base.Channel.getDataCenterUrlsAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getDataCenterUrlsResponse> getDataCenterUrlsAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, string account) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getDataCenterUrlsRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getDataCenterUrlsRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.account = account;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).getDataCenterUrlsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getPostingTransactionSummaryResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.getPostingTransactionSummaryAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getPostingTransactionSummaryRequest request) {
            return base.Channel.getPostingTransactionSummaryAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getPostingTransactionSummaryResponse> getPostingTransactionSummaryAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PostingTransactionSummaryField fields, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PostingTransactionSummaryFilter filters, int pageIndex, string operationId) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getPostingTransactionSummaryRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getPostingTransactionSummaryRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.fields = fields;
            inValue.filters = filters;
            inValue.pageIndex = pageIndex;
            inValue.operationId = operationId;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).getPostingTransactionSummaryAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getServerTimeResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.getServerTimeAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getServerTimeRequest request) {
            return base.Channel.getServerTimeAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getServerTimeResponse> getServerTimeAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getServerTimeRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getServerTimeRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).getServerTimeAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.attachResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.attachAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.attachRequest request) {
            return base.Channel.attachAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.attachResponse> attachAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.AttachReference attachReference) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.attachRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.attachRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.attachReference = attachReference;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).attachAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.detachResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.detachAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.detachRequest request) {
            return base.Channel.detachAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.detachResponse> detachAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DetachReference detachReference) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.detachRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.detachRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.detachReference = detachReference;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).detachAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.updateInviteeStatusResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.updateInviteeStatusAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.updateInviteeStatusRequest request) {
            return base.Channel.updateInviteeStatusAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.updateInviteeStatusResponse> updateInviteeStatusAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.UpdateInviteeStatusReference updateInviteeStatusReference) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.updateInviteeStatusRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.updateInviteeStatusRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.updateInviteeStatusReference = updateInviteeStatusReference;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).updateInviteeStatusAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.updateInviteeStatusListResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.updateInviteeStatusListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.updateInviteeStatusListRequest request) {
            return base.Channel.updateInviteeStatusListAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.updateInviteeStatusListResponse> updateInviteeStatusListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.UpdateInviteeStatusReference[] updateInviteeStatusReference) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.updateInviteeStatusListRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.updateInviteeStatusListRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.updateInviteeStatusReference = updateInviteeStatusReference;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).updateInviteeStatusListAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncAddListResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.asyncAddListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncAddListRequest request) {
            return base.Channel.asyncAddListAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncAddListResponse> asyncAddListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Record[] record) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncAddListRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncAddListRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.record = record;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).asyncAddListAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncUpdateListResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.asyncUpdateListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncUpdateListRequest request) {
            return base.Channel.asyncUpdateListAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncUpdateListResponse> asyncUpdateListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Record[] record) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncUpdateListRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncUpdateListRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.record = record;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).asyncUpdateListAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncUpsertListResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.asyncUpsertListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncUpsertListRequest request) {
            return base.Channel.asyncUpsertListAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncUpsertListResponse> asyncUpsertListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Record[] record) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncUpsertListRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncUpsertListRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.record = record;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).asyncUpsertListAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncDeleteListResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.asyncDeleteListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncDeleteListRequest request) {
            return base.Channel.asyncDeleteListAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncDeleteListResponse> asyncDeleteListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.BaseRef[] baseRef, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DeletionReason deletionReason) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncDeleteListRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncDeleteListRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.baseRef = baseRef;
            inValue.deletionReason = deletionReason;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).asyncDeleteListAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncGetListResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.asyncGetListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncGetListRequest request) {
            return base.Channel.asyncGetListAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncGetListResponse> asyncGetListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.BaseRef[] baseRef) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncGetListRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncGetListRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.baseRef = baseRef;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).asyncGetListAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncInitializeListResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.asyncInitializeListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncInitializeListRequest request) {
            return base.Channel.asyncInitializeListAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncInitializeListResponse> asyncInitializeListAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.InitializeRecord[] initializeRecord) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncInitializeListRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncInitializeListRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.initializeRecord = initializeRecord;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).asyncInitializeListAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncSearchResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.asyncSearchAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncSearchRequest request) {
            return base.Channel.asyncSearchAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncSearchResponse> asyncSearchAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchPreferences searchPreferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchRecord searchRecord) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncSearchRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.asyncSearchRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.searchPreferences = searchPreferences;
            inValue.searchRecord = searchRecord;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).asyncSearchAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getAsyncResultResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.getAsyncResultAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getAsyncResultRequest request) {
            return base.Channel.getAsyncResultAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getAsyncResultResponse> getAsyncResultAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, string jobId, int pageIndex) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getAsyncResultRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getAsyncResultRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.jobId = jobId;
            inValue.pageIndex = pageIndex;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).getAsyncResultAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.checkAsyncStatusResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.checkAsyncStatusAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.checkAsyncStatusRequest request) {
            return base.Channel.checkAsyncStatusAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.checkAsyncStatusResponse> checkAsyncStatusAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, string jobId) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.checkAsyncStatusRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.checkAsyncStatusRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.jobId = jobId;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).checkAsyncStatusAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getDeletedResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.getDeletedAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getDeletedRequest request) {
            return base.Channel.getDeletedAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getDeletedResponse> getDeletedAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.GetDeletedFilter getDeletedFilter, int pageIndex) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getDeletedRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getDeletedRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            inValue.preferences = preferences;
            inValue.getDeletedFilter = getDeletedFilter;
            inValue.pageIndex = pageIndex;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).getDeletedAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getAccountGovernanceInfoResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.getAccountGovernanceInfoAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getAccountGovernanceInfoRequest request) {
            return base.Channel.getAccountGovernanceInfoAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getAccountGovernanceInfoResponse> getAccountGovernanceInfoAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getAccountGovernanceInfoRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getAccountGovernanceInfoRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).getAccountGovernanceInfoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getIntegrationGovernanceInfoResponse> CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType.getIntegrationGovernanceInfoAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getIntegrationGovernanceInfoRequest request) {
            return base.Channel.getIntegrationGovernanceInfoAsync(request);
        }
        
        public System.Threading.Tasks.Task<CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getIntegrationGovernanceInfoResponse> getIntegrationGovernanceInfoAsync(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo) {
            CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getIntegrationGovernanceInfoRequest inValue = new CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.getIntegrationGovernanceInfoRequest();
            inValue.passport = passport;
            inValue.tokenPassport = tokenPassport;
            inValue.applicationInfo = applicationInfo;
            inValue.partnerInfo = partnerInfo;
            return ((CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType)(this)).getIntegrationGovernanceInfoAsync(inValue);
        }
        
        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        public virtual System.Threading.Tasks.Task CloseAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginClose(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndClose));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.NetSuitePort)) {
                System.ServiceModel.BasicHttpsBinding result = new System.ServiceModel.BasicHttpsBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                result.Security.Mode = System.ServiceModel.BasicHttpsSecurityMode.Transport;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.NetSuitePort)) {
                return new System.ServiceModel.EndpointAddress("https://webservices.netsuite.com/services/NetSuitePort_2020_1");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return NetSuitePortTypeClient.GetBindingForEndpoint(EndpointConfiguration.NetSuitePort);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return NetSuitePortTypeClient.GetEndpointAddress(EndpointConfiguration.NetSuitePort);
        }
        
        public enum EndpointConfiguration {
            
            NetSuitePort,
        }
    }
}
