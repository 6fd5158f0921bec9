namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    using System.Diagnostics;
    using System.ServiceModel;
    using System.Xml.Serialization;

    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="searchMoreWithId", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class searchMoreWithIdRequest {
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchPreferences searchPreferences;
        
        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public string searchId;
        
        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=1)]
        public int pageIndex;
        
        public searchMoreWithIdRequest() {
        }
        
        public searchMoreWithIdRequest(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchPreferences searchPreferences, string searchId, int pageIndex) {
            this.passport = passport;
            this.tokenPassport = tokenPassport;
            this.applicationInfo = applicationInfo;
            this.partnerInfo = partnerInfo;
            this.searchPreferences = searchPreferences;
            this.searchId = searchId;
            this.pageIndex = pageIndex;
        }
    }
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="searchMoreWithIdResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class searchMoreWithIdResponse {
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DocumentInfo documentInfo;
        
        [MessageBodyMemberAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com", Order=0)]
        [XmlElementAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchResult searchResult;
        
        public searchMoreWithIdResponse() {
        }
        
        public searchMoreWithIdResponse(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DocumentInfo documentInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.SearchResult searchResult) {
            this.documentInfo = documentInfo;
            this.searchResult = searchResult;
        }
    }
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="update", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class updateRequest {
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences;
        
        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Record record;
        
        public updateRequest() {
        }
        
        public updateRequest(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Record record) {
            this.passport = passport;
            this.tokenPassport = tokenPassport;
            this.applicationInfo = applicationInfo;
            this.partnerInfo = partnerInfo;
            this.preferences = preferences;
            this.record = record;
        }
    }
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="updateResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class updateResponse {
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DocumentInfo documentInfo;
        
        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.WriteResponse writeResponse;
        
        public updateResponse() {
        }
        
        public updateResponse(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DocumentInfo documentInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.WriteResponse writeResponse) {
            this.documentInfo = documentInfo;
            this.writeResponse = writeResponse;
        }
    }
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="upsert", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class upsertRequest {
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences;
        
        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Record record;
        
        public upsertRequest() {
        }
        
        public upsertRequest(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Record record) {
            this.passport = passport;
            this.tokenPassport = tokenPassport;
            this.applicationInfo = applicationInfo;
            this.partnerInfo = partnerInfo;
            this.preferences = preferences;
            this.record = record;
        }
    }
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="upsertResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class upsertResponse {
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DocumentInfo documentInfo;
        
        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.WriteResponse writeResponse;
        
        public upsertResponse() {
        }
        
        public upsertResponse(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DocumentInfo documentInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.WriteResponse writeResponse) {
            this.documentInfo = documentInfo;
            this.writeResponse = writeResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThrough()]
    [XmlTypeAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
    public partial class WriteResponseList {
        
        private CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Status statusField;
        
        private CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.WriteResponse[] writeResponseField;
        
        [XmlElementAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Status status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [XmlElementAttribute("writeResponse")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.WriteResponse[] writeResponse {
            get {
                return this.writeResponseField;
            }
            set {
                this.writeResponseField = value;
            }
        }
    }
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="addList", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class addListRequest {
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences;
        
        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        [XmlElementAttribute("record")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Record[] record;
        
        public addListRequest() {
        }
        
        public addListRequest(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Record[] record) {
            this.passport = passport;
            this.tokenPassport = tokenPassport;
            this.applicationInfo = applicationInfo;
            this.partnerInfo = partnerInfo;
            this.preferences = preferences;
            this.record = record;
        }
    }
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="addListResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class addListResponse {
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DocumentInfo documentInfo;
        
        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.WriteResponseList writeResponseList;
        
        public addListResponse() {
        }
        
        public addListResponse(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DocumentInfo documentInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.WriteResponseList writeResponseList) {
            this.documentInfo = documentInfo;
            this.writeResponseList = writeResponseList;
        }
    }
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="deleteList", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class deleteListRequest {
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences;
        
        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        [XmlElementAttribute("baseRef")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.BaseRef[] baseRef;
        
        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=1)]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DeletionReason deletionReason;
        
        public deleteListRequest() {
        }
        
        public deleteListRequest(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.BaseRef[] baseRef, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DeletionReason deletionReason) {
            this.passport = passport;
            this.tokenPassport = tokenPassport;
            this.applicationInfo = applicationInfo;
            this.partnerInfo = partnerInfo;
            this.preferences = preferences;
            this.baseRef = baseRef;
            this.deletionReason = deletionReason;
        }
    }
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="deleteListResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class deleteListResponse {
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DocumentInfo documentInfo;
        
        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.WriteResponseList writeResponseList;
        
        public deleteListResponse() {
        }
        
        public deleteListResponse(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DocumentInfo documentInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.WriteResponseList writeResponseList) {
            this.documentInfo = documentInfo;
            this.writeResponseList = writeResponseList;
        }
    }
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="updateList", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class updateListRequest {
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences;
        
        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        [XmlElementAttribute("record")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Record[] record;
        
        public updateListRequest() {
        }
        
        public updateListRequest(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Record[] record) {
            this.passport = passport;
            this.tokenPassport = tokenPassport;
            this.applicationInfo = applicationInfo;
            this.partnerInfo = partnerInfo;
            this.preferences = preferences;
            this.record = record;
        }
    }
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="updateListResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class updateListResponse {
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DocumentInfo documentInfo;
        
        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.WriteResponseList writeResponseList;
        
        public updateListResponse() {
        }
        
        public updateListResponse(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DocumentInfo documentInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.WriteResponseList writeResponseList) {
            this.documentInfo = documentInfo;
            this.writeResponseList = writeResponseList;
        }
    }
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="upsertList", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class upsertListRequest {
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences;
        
        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        [XmlElementAttribute("record")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Record[] record;
        
        public upsertListRequest() {
        }
        
        public upsertListRequest(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Record[] record) {
            this.passport = passport;
            this.tokenPassport = tokenPassport;
            this.applicationInfo = applicationInfo;
            this.partnerInfo = partnerInfo;
            this.preferences = preferences;
            this.record = record;
        }
    }
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="upsertListResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class upsertListResponse {
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DocumentInfo documentInfo;
        
        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.WriteResponseList writeResponseList;
        
        public upsertListResponse() {
        }
        
        public upsertListResponse(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DocumentInfo documentInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.WriteResponseList writeResponseList) {
            this.documentInfo = documentInfo;
            this.writeResponseList = writeResponseList;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThrough()]
    [XmlTypeAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
    public partial class ReadResponse {
        
        private CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Status statusField;
        
        private CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Record recordField;
        
        [XmlElementAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Status status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [XmlElementAttribute()]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Record record {
            get {
                return this.recordField;
            }
            set {
                this.recordField = value;
            }
        }
    }
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="get", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getRequest {
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences;
        
        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.BaseRef baseRef;
        
        public getRequest() {
        }
        
        public getRequest(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.BaseRef baseRef) {
            this.passport = passport;
            this.tokenPassport = tokenPassport;
            this.applicationInfo = applicationInfo;
            this.partnerInfo = partnerInfo;
            this.preferences = preferences;
            this.baseRef = baseRef;
        }
    }
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="getResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getResponse {
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DocumentInfo documentInfo;
        
        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ReadResponse readResponse;
        
        public getResponse() {
        }
        
        public getResponse(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DocumentInfo documentInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ReadResponse readResponse) {
            this.documentInfo = documentInfo;
            this.readResponse = readResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThrough()]
    [XmlTypeAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
    public partial class ReadResponseList {
        
        private CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Status statusField;
        
        private CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ReadResponse[] readResponseField;
        
        [XmlElementAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Status status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [XmlElementAttribute("readResponse")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ReadResponse[] readResponse {
            get {
                return this.readResponseField;
            }
            set {
                this.readResponseField = value;
            }
        }
    }
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="getList", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getListRequest {
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo;
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences;
        
        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        [XmlElementAttribute("baseRef")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.BaseRef[] baseRef;
        
        public getListRequest() {
        }
        
        public getListRequest(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Passport passport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.TokenPassport tokenPassport, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ApplicationInfo applicationInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.PartnerInfo partnerInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.Preferences preferences, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.BaseRef[] baseRef) {
            this.passport = passport;
            this.tokenPassport = tokenPassport;
            this.applicationInfo = applicationInfo;
            this.partnerInfo = partnerInfo;
            this.preferences = preferences;
            this.baseRef = baseRef;
        }
    }
    
    [DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [MessageContractAttribute(WrapperName="getListResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public partial class getListResponse {
        
        [MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DocumentInfo documentInfo;
        
        [MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com", Order=0)]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ReadResponseList readResponseList;
        
        public getListResponse() {
        }
        
        public getListResponse(CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.DocumentInfo documentInfo, CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.ReadResponseList readResponseList) {
            this.documentInfo = documentInfo;
            this.readResponseList = readResponseList;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [DebuggerStepThrough()]
    [XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
    public partial class GetAllRecord {
        
        private CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.GetAllRecordType recordTypeField;
        
        private bool recordTypeFieldSpecified;
        
        [XmlAttributeAttribute()]
        public CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.GetAllRecordType recordType {
            get {
                return this.recordTypeField;
            }
            set {
                this.recordTypeField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool recordTypeSpecified {
            get {
                return this.recordTypeFieldSpecified;
            }
            set {
                this.recordTypeFieldSpecified = value;
            }
        }
    }
}
