using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;
using Core = CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1;

namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
    public class UpdateInviteeStatusReference {
        
        private Core.RecordRef eventIdField;
        
        private Core.CalendarEventAttendeeResponse responseCodeField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public Core.RecordRef eventId {
            get {
                return this.eventIdField;
            }
            set {
                this.eventIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public Core.CalendarEventAttendeeResponse responseCode {
            get {
                return this.responseCodeField;
            }
            set {
                this.responseCodeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="updateInviteeStatus", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public class updateInviteeStatusRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.Passport passport;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.TokenPassport tokenPassport;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.ApplicationInfo applicationInfo;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.PartnerInfo partnerInfo;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.Preferences preferences;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.UpdateInviteeStatusReference updateInviteeStatusReference;
        
        public updateInviteeStatusRequest() {
        }
        
        public updateInviteeStatusRequest(Core.Passport passport, Core.TokenPassport tokenPassport, Core.ApplicationInfo applicationInfo, Core.PartnerInfo partnerInfo, Core.Preferences preferences, Core.UpdateInviteeStatusReference updateInviteeStatusReference) {
            this.passport = passport;
            this.tokenPassport = tokenPassport;
            this.applicationInfo = applicationInfo;
            this.partnerInfo = partnerInfo;
            this.preferences = preferences;
            this.updateInviteeStatusReference = updateInviteeStatusReference;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="updateInviteeStatusResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public class updateInviteeStatusResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.DocumentInfo documentInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.WriteResponse writeResponse;
        
        public updateInviteeStatusResponse() {
        }
        
        public updateInviteeStatusResponse(Core.DocumentInfo documentInfo, Core.WriteResponse writeResponse) {
            this.documentInfo = documentInfo;
            this.writeResponse = writeResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="updateInviteeStatusList", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public class updateInviteeStatusListRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.Passport passport;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.TokenPassport tokenPassport;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.ApplicationInfo applicationInfo;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.PartnerInfo partnerInfo;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.Preferences preferences;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        [System.Xml.Serialization.XmlElementAttribute("updateInviteeStatusReference")]
        public Core.UpdateInviteeStatusReference[] updateInviteeStatusReference;
        
        public updateInviteeStatusListRequest() {
        }
        
        public updateInviteeStatusListRequest(Core.Passport passport, Core.TokenPassport tokenPassport, Core.ApplicationInfo applicationInfo, Core.PartnerInfo partnerInfo, Core.Preferences preferences, Core.UpdateInviteeStatusReference[] updateInviteeStatusReference) {
            this.passport = passport;
            this.tokenPassport = tokenPassport;
            this.applicationInfo = applicationInfo;
            this.partnerInfo = partnerInfo;
            this.preferences = preferences;
            this.updateInviteeStatusReference = updateInviteeStatusReference;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="updateInviteeStatusListResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public class updateInviteeStatusListResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.DocumentInfo documentInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.WriteResponseList writeResponseList;
        
        public updateInviteeStatusListResponse() {
        }
        
        public updateInviteeStatusListResponse(Core.DocumentInfo documentInfo, Core.WriteResponseList writeResponseList) {
            this.documentInfo = documentInfo;
            this.writeResponseList = writeResponseList;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
    public class AsyncStatusResult {
        
        private string jobIdField;
        
        private Core.AsyncStatusType statusField;
        
        private double percentCompletedField;
        
        private double estRemainingDurationField;
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string jobId {
            get {
                return this.jobIdField;
            }
            set {
                this.jobIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public Core.AsyncStatusType status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public double percentCompleted {
            get {
                return this.percentCompletedField;
            }
            set {
                this.percentCompletedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public double estRemainingDuration {
            get {
                return this.estRemainingDurationField;
            }
            set {
                this.estRemainingDurationField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="asyncAddList", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public class asyncAddListRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.Passport passport;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.TokenPassport tokenPassport;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.ApplicationInfo applicationInfo;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.PartnerInfo partnerInfo;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.Preferences preferences;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        [System.Xml.Serialization.XmlElementAttribute("record")]
        public Core.Record[] record;
        
        public asyncAddListRequest() {
        }
        
        public asyncAddListRequest(Core.Passport passport, Core.TokenPassport tokenPassport, Core.ApplicationInfo applicationInfo, Core.PartnerInfo partnerInfo, Core.Preferences preferences, Core.Record[] record) {
            this.passport = passport;
            this.tokenPassport = tokenPassport;
            this.applicationInfo = applicationInfo;
            this.partnerInfo = partnerInfo;
            this.preferences = preferences;
            this.record = record;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="asyncAddListResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public class asyncAddListResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.DocumentInfo documentInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
        public Core.AsyncStatusResult asyncStatusResult;
        
        public asyncAddListResponse() {
        }
        
        public asyncAddListResponse(Core.DocumentInfo documentInfo, Core.AsyncStatusResult asyncStatusResult) {
            this.documentInfo = documentInfo;
            this.asyncStatusResult = asyncStatusResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="asyncUpdateList", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public class asyncUpdateListRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.Passport passport;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.TokenPassport tokenPassport;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.ApplicationInfo applicationInfo;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.PartnerInfo partnerInfo;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.Preferences preferences;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        [System.Xml.Serialization.XmlElementAttribute("record")]
        public Core.Record[] record;
        
        public asyncUpdateListRequest() {
        }
        
        public asyncUpdateListRequest(Core.Passport passport, Core.TokenPassport tokenPassport, Core.ApplicationInfo applicationInfo, Core.PartnerInfo partnerInfo, Core.Preferences preferences, Core.Record[] record) {
            this.passport = passport;
            this.tokenPassport = tokenPassport;
            this.applicationInfo = applicationInfo;
            this.partnerInfo = partnerInfo;
            this.preferences = preferences;
            this.record = record;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="asyncUpdateListResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public class asyncUpdateListResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.DocumentInfo documentInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
        public Core.AsyncStatusResult asyncStatusResult;
        
        public asyncUpdateListResponse() {
        }
        
        public asyncUpdateListResponse(Core.DocumentInfo documentInfo, Core.AsyncStatusResult asyncStatusResult) {
            this.documentInfo = documentInfo;
            this.asyncStatusResult = asyncStatusResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="asyncUpsertList", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public class asyncUpsertListRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.Passport passport;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.TokenPassport tokenPassport;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.ApplicationInfo applicationInfo;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.PartnerInfo partnerInfo;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.Preferences preferences;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        [System.Xml.Serialization.XmlElementAttribute("record")]
        public Core.Record[] record;
        
        public asyncUpsertListRequest() {
        }
        
        public asyncUpsertListRequest(Core.Passport passport, Core.TokenPassport tokenPassport, Core.ApplicationInfo applicationInfo, Core.PartnerInfo partnerInfo, Core.Preferences preferences, Core.Record[] record) {
            this.passport = passport;
            this.tokenPassport = tokenPassport;
            this.applicationInfo = applicationInfo;
            this.partnerInfo = partnerInfo;
            this.preferences = preferences;
            this.record = record;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="asyncUpsertListResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public class asyncUpsertListResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.DocumentInfo documentInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
        public Core.AsyncStatusResult asyncStatusResult;
        
        public asyncUpsertListResponse() {
        }
        
        public asyncUpsertListResponse(Core.DocumentInfo documentInfo, Core.AsyncStatusResult asyncStatusResult) {
            this.documentInfo = documentInfo;
            this.asyncStatusResult = asyncStatusResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="asyncDeleteList", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public class asyncDeleteListRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.Passport passport;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.TokenPassport tokenPassport;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.ApplicationInfo applicationInfo;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.PartnerInfo partnerInfo;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.Preferences preferences;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        [System.Xml.Serialization.XmlElementAttribute("baseRef")]
        public Core.BaseRef[] baseRef;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.DeletionReason deletionReason;
        
        public asyncDeleteListRequest() {
        }
        
        public asyncDeleteListRequest(Core.Passport passport, Core.TokenPassport tokenPassport, Core.ApplicationInfo applicationInfo, Core.PartnerInfo partnerInfo, Core.Preferences preferences, Core.BaseRef[] baseRef, Core.DeletionReason deletionReason) {
            this.passport = passport;
            this.tokenPassport = tokenPassport;
            this.applicationInfo = applicationInfo;
            this.partnerInfo = partnerInfo;
            this.preferences = preferences;
            this.baseRef = baseRef;
            this.deletionReason = deletionReason;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="asyncDeleteListResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public class asyncDeleteListResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.DocumentInfo documentInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
        public Core.AsyncStatusResult asyncStatusResult;
        
        public asyncDeleteListResponse() {
        }
        
        public asyncDeleteListResponse(Core.DocumentInfo documentInfo, Core.AsyncStatusResult asyncStatusResult) {
            this.documentInfo = documentInfo;
            this.asyncStatusResult = asyncStatusResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="asyncGetList", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public class asyncGetListRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.Passport passport;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.TokenPassport tokenPassport;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.ApplicationInfo applicationInfo;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.PartnerInfo partnerInfo;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.Preferences preferences;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        [System.Xml.Serialization.XmlElementAttribute("baseRef")]
        public Core.BaseRef[] baseRef;
        
        public asyncGetListRequest() {
        }
        
        public asyncGetListRequest(Core.Passport passport, Core.TokenPassport tokenPassport, Core.ApplicationInfo applicationInfo, Core.PartnerInfo partnerInfo, Core.Preferences preferences, Core.BaseRef[] baseRef) {
            this.passport = passport;
            this.tokenPassport = tokenPassport;
            this.applicationInfo = applicationInfo;
            this.partnerInfo = partnerInfo;
            this.preferences = preferences;
            this.baseRef = baseRef;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="asyncGetListResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public class asyncGetListResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.DocumentInfo documentInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
        public Core.AsyncStatusResult asyncStatusResult;
        
        public asyncGetListResponse() {
        }
        
        public asyncGetListResponse(Core.DocumentInfo documentInfo, Core.AsyncStatusResult asyncStatusResult) {
            this.documentInfo = documentInfo;
            this.asyncStatusResult = asyncStatusResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="asyncInitializeList", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public class asyncInitializeListRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.Passport passport;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.TokenPassport tokenPassport;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.ApplicationInfo applicationInfo;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.PartnerInfo partnerInfo;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.Preferences preferences;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        [System.Xml.Serialization.XmlElementAttribute("initializeRecord")]
        public Core.InitializeRecord[] initializeRecord;
        
        public asyncInitializeListRequest() {
        }
        
        public asyncInitializeListRequest(Core.Passport passport, Core.TokenPassport tokenPassport, Core.ApplicationInfo applicationInfo, Core.PartnerInfo partnerInfo, Core.Preferences preferences, Core.InitializeRecord[] initializeRecord) {
            this.passport = passport;
            this.tokenPassport = tokenPassport;
            this.applicationInfo = applicationInfo;
            this.partnerInfo = partnerInfo;
            this.preferences = preferences;
            this.initializeRecord = initializeRecord;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="asyncInitializeListResponse", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public class asyncInitializeListResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.DocumentInfo documentInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:core_2020_1.platform.webservices.netsuite.com")]
        public Core.AsyncStatusResult asyncStatusResult;
        
        public asyncInitializeListResponse() {
        }
        
        public asyncInitializeListResponse(Core.DocumentInfo documentInfo, Core.AsyncStatusResult asyncStatusResult) {
            this.documentInfo = documentInfo;
            this.asyncStatusResult = asyncStatusResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="asyncSearch", WrapperNamespace="urn:messages_2020_1.platform.webservices.netsuite.com", IsWrapped=true)]
    public class asyncSearchRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.Passport passport;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.TokenPassport tokenPassport;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.ApplicationInfo applicationInfo;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.PartnerInfo partnerInfo;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.SearchPreferences searchPreferences;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:messages_2020_1.platform.webservices.netsuite.com")]
        public Core.SearchRecord searchRecord;
        
        public asyncSearchRequest() {
        }
        
        public asyncSearchRequest(Core.Passport passport, Core.TokenPassport tokenPassport, Core.ApplicationInfo applicationInfo, Core.PartnerInfo partnerInfo, Core.SearchPreferences searchPreferences, Core.SearchRecord searchRecord) {
            this.passport = passport;
            this.tokenPassport = tokenPassport;
            this.applicationInfo = applicationInfo;
            this.partnerInfo = partnerInfo;
            this.searchPreferences = searchPreferences;
            this.searchRecord = searchRecord;
        }
    }
}
