namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    using CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="urn:platform_2020_1.webservices.netsuite.com", ConfigurationName="CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1.NetSuitePortType")]
    public interface NetSuitePortType {
        
        // CODEGEN: Generating message contract since the operation changePassword is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="changePassword", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="changePassword", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidAccountFault), Action="changePassword", Name="invalidAccountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="changePassword", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="changePassword", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidVersionFault), Action="changePassword", Name="invalidVersionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="changePassword", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="changePassword", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<changePasswordResponse> changePasswordAsync(changePasswordRequest request);
        
        // CODEGEN: Generating message contract since the operation changeEmail is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="changeEmail", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="changeEmail", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidAccountFault), Action="changeEmail", Name="invalidAccountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="changeEmail", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="changeEmail", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidVersionFault), Action="changeEmail", Name="invalidVersionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="changeEmail", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="changeEmail", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<changeEmailResponse> changeEmailAsync(changeEmailRequest request);
        
        // CODEGEN: Generating message contract since the operation add is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="add", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="add", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="add", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="add", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="add", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="add", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="add", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="add", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="add", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="add", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<addResponse> addAsync(addRequest request);
        
        // CODEGEN: Generating message contract since the operation delete is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="delete", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="delete", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="delete", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="delete", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="delete", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="delete", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="delete", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="delete", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="delete", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="delete", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<deleteResponse> deleteAsync(deleteRequest request);
        
        // CODEGEN: Generating message contract since the operation search is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="search", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="search", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="search", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="search", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="search", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="search", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="search", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="search", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="search", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="search", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<searchResponse> searchAsync(searchRequest request);
        
        // CODEGEN: Generating message contract since the operation searchMoreWithId is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="searchMoreWithId", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="searchMoreWithId", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="searchMoreWithId", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="searchMoreWithId", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="searchMoreWithId", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="searchMoreWithId", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="searchMoreWithId", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="searchMoreWithId", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="searchMoreWithId", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="searchMoreWithId", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<searchMoreWithIdResponse> searchMoreWithIdAsync(searchMoreWithIdRequest request);
        
        // CODEGEN: Generating message contract since the operation update is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="update", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="update", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="update", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="update", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="update", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="update", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="update", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="update", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="update", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="update", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<updateResponse> updateAsync(updateRequest request);
        
        // CODEGEN: Generating message contract since the operation upsert is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="upsert", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="upsert", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="upsert", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="upsert", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="upsert", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="upsert", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="upsert", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="upsert", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="upsert", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="upsert", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<upsertResponse> upsertAsync(upsertRequest request);
        
        // CODEGEN: Generating message contract since the operation addList is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="addList", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="addList", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="addList", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="addList", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="addList", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="addList", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="addList", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="addList", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="addList", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="addList", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<addListResponse> addListAsync(addListRequest request);
        
        // CODEGEN: Generating message contract since the operation deleteList is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="deleteList", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="deleteList", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="deleteList", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="deleteList", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="deleteList", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="deleteList", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="deleteList", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="deleteList", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="deleteList", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="deleteList", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<deleteListResponse> deleteListAsync(deleteListRequest request);
        
        // CODEGEN: Generating message contract since the operation updateList is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="updateList", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="updateList", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="updateList", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="updateList", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="updateList", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="updateList", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="updateList", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="updateList", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="updateList", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="updateList", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<updateListResponse> updateListAsync(updateListRequest request);
        
        // CODEGEN: Generating message contract since the operation upsertList is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="upsertList", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="upsertList", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="upsertList", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="upsertList", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="upsertList", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="upsertList", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="upsertList", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="upsertList", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="upsertList", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="upsertList", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<upsertListResponse> upsertListAsync(upsertListRequest request);
        
        // CODEGEN: Generating message contract since the operation get is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="get", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="get", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="get", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="get", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="get", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="get", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="get", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="get", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="get", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="get", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<getResponse> getAsync(getRequest request);
        
        // CODEGEN: Generating message contract since the operation getList is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="getList", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="getList", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="getList", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="getList", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="getList", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="getList", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="getList", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="getList", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="getList", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="getList", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<getListResponse> getListAsync(getListRequest request);
        
        // CODEGEN: Generating message contract since the operation getAll is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="getAll", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="getAll", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="getAll", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="getAll", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="getAll", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="getAll", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="getAll", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="getAll", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="getAll", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="getAll", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<getAllResponse> getAllAsync(getAllRequest request);
        
        // CODEGEN: Generating message contract since the operation getSavedSearch is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="getSavedSearch", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="getSavedSearch", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="getSavedSearch", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="getSavedSearch", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="getSavedSearch", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="getSavedSearch", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="getSavedSearch", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="getSavedSearch", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="getSavedSearch", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="getSavedSearch", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<getSavedSearchResponse> getSavedSearchAsync(getSavedSearchRequest request);
        
        // CODEGEN: Generating message contract since the operation getCustomizationId is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="getCustomizationId", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="getCustomizationId", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="getCustomizationId", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="getCustomizationId", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="getCustomizationId", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="getCustomizationId", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="getCustomizationId", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="getCustomizationId", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="getCustomizationId", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="getCustomizationId", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<getCustomizationIdResponse> getCustomizationIdAsync(getCustomizationIdRequest request);
        
        // CODEGEN: Generating message contract since the operation initialize is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="initialize", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="initialize", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="initialize", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="initialize", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="initialize", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="initialize", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="initialize", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="initialize", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="initialize", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="initialize", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<initializeResponse> initializeAsync(initializeRequest request);
        
        // CODEGEN: Generating message contract since the operation initializeList is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="initializeList", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="initializeList", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="initializeList", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="initializeList", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="initializeList", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="initializeList", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="initializeList", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="initializeList", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="initializeList", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="initializeList", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<initializeListResponse> initializeListAsync(initializeListRequest request);
        
        // CODEGEN: Generating message contract since the operation getSelectValue is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="getSelectValue", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="getSelectValue", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="getSelectValue", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="getSelectValue", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="getSelectValue", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="getSelectValue", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="getSelectValue", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="getSelectValue", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="getSelectValue", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="getSelectValue", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<getSelectValueResponse> getSelectValueAsync(getSelectValueRequest request);
        
        // CODEGEN: Generating message contract since the operation getItemAvailability is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="getItemAvailability", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="getItemAvailability", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="getItemAvailability", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="getItemAvailability", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="getItemAvailability", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="getItemAvailability", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="getItemAvailability", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="getItemAvailability", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="getItemAvailability", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="getItemAvailability", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<getItemAvailabilityResponse> getItemAvailabilityAsync(getItemAvailabilityRequest request);
        
        // CODEGEN: Generating message contract since the operation getBudgetExchangeRate is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="getBudgetExchangeRate", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="getBudgetExchangeRate", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="getBudgetExchangeRate", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="getBudgetExchangeRate", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="getBudgetExchangeRate", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="getBudgetExchangeRate", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="getBudgetExchangeRate", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="getBudgetExchangeRate", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="getBudgetExchangeRate", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="getBudgetExchangeRate", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<getBudgetExchangeRateResponse> getBudgetExchangeRateAsync(getBudgetExchangeRateRequest request);
        
        // CODEGEN: Generating message contract since the operation getCurrencyRate is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="getCurrencyRate", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="getCurrencyRate", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="getCurrencyRate", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="getCurrencyRate", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="getCurrencyRate", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="getCurrencyRate", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="getCurrencyRate", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="getCurrencyRate", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="getCurrencyRate", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="getCurrencyRate", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<getCurrencyRateResponse> getCurrencyRateAsync(getCurrencyRateRequest request);
        
        // CODEGEN: Generating message contract since the operation getDataCenterUrls is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="getDataCenterUrls", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="getDataCenterUrls", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="getDataCenterUrls", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="getDataCenterUrls", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="getDataCenterUrls", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="getDataCenterUrls", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<getDataCenterUrlsResponse> getDataCenterUrlsAsync(getDataCenterUrlsRequest request);
        
        // CODEGEN: Generating message contract since the operation getPostingTransactionSummary is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="getPostingTransactionSummary", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="getPostingTransactionSummary", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="getPostingTransactionSummary", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="getPostingTransactionSummary", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="getPostingTransactionSummary", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="getPostingTransactionSummary", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="getPostingTransactionSummary", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="getPostingTransactionSummary", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="getPostingTransactionSummary", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="getPostingTransactionSummary", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<getPostingTransactionSummaryResponse> getPostingTransactionSummaryAsync(getPostingTransactionSummaryRequest request);
        
        // CODEGEN: Generating message contract since the operation getServerTime is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="getServerTime", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="getServerTime", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="getServerTime", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="getServerTime", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="getServerTime", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="getServerTime", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="getServerTime", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="getServerTime", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<getServerTimeResponse> getServerTimeAsync(getServerTimeRequest request);
        
        // CODEGEN: Generating message contract since the operation attach is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="attach", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="attach", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="attach", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="attach", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="attach", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="attach", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="attach", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="attach", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="attach", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="attach", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<attachResponse> attachAsync(attachRequest request);
        
        // CODEGEN: Generating message contract since the operation detach is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="detach", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="detach", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="detach", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="detach", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="detach", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="detach", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="detach", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="detach", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="detach", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="detach", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<detachResponse> detachAsync(detachRequest request);
        
        // CODEGEN: Generating message contract since the operation updateInviteeStatus is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="updateInviteeStatus", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="updateInviteeStatus", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="updateInviteeStatus", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="updateInviteeStatus", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="updateInviteeStatus", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="updateInviteeStatus", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="updateInviteeStatus", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="updateInviteeStatus", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="updateInviteeStatus", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="updateInviteeStatus", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<updateInviteeStatusResponse> updateInviteeStatusAsync(updateInviteeStatusRequest request);
        
        // CODEGEN: Generating message contract since the operation updateInviteeStatusList is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="updateInviteeStatusList", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="updateInviteeStatusList", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="updateInviteeStatusList", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="updateInviteeStatusList", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="updateInviteeStatusList", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="updateInviteeStatusList", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="updateInviteeStatusList", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="updateInviteeStatusList", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="updateInviteeStatusList", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="updateInviteeStatusList", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<updateInviteeStatusListResponse> updateInviteeStatusListAsync(updateInviteeStatusListRequest request);
        
        // CODEGEN: Generating message contract since the operation asyncAddList is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="asyncAddList", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="asyncAddList", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="asyncAddList", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="asyncAddList", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="asyncAddList", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="asyncAddList", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="asyncAddList", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="asyncAddList", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="asyncAddList", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<asyncAddListResponse> asyncAddListAsync(asyncAddListRequest request);
        
        // CODEGEN: Generating message contract since the operation asyncUpdateList is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="asyncUpdateList", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="asyncUpdateList", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="asyncUpdateList", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="asyncUpdateList", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="asyncUpdateList", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="asyncUpdateList", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="asyncUpdateList", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="asyncUpdateList", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="asyncUpdateList", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<asyncUpdateListResponse> asyncUpdateListAsync(asyncUpdateListRequest request);
        
        // CODEGEN: Generating message contract since the operation asyncUpsertList is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="asyncUpsertList", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="asyncUpsertList", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="asyncUpsertList", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="asyncUpsertList", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="asyncUpsertList", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="asyncUpsertList", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="asyncUpsertList", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="asyncUpsertList", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="asyncUpsertList", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<asyncUpsertListResponse> asyncUpsertListAsync(asyncUpsertListRequest request);
        
        // CODEGEN: Generating message contract since the operation asyncDeleteList is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="asyncDeleteList", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="asyncDeleteList", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="asyncDeleteList", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="asyncDeleteList", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="asyncDeleteList", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="asyncDeleteList", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="asyncDeleteList", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="asyncDeleteList", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="asyncDeleteList", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<asyncDeleteListResponse> asyncDeleteListAsync(asyncDeleteListRequest request);
        
        // CODEGEN: Generating message contract since the operation asyncGetList is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="asyncGetList", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="asyncGetList", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="asyncGetList", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="asyncGetList", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="asyncGetList", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="asyncGetList", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="asyncGetList", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="asyncGetList", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="asyncGetList", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<asyncGetListResponse> asyncGetListAsync(asyncGetListRequest request);
        
        // CODEGEN: Generating message contract since the operation asyncInitializeList is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="asyncInitializeList", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="asyncInitializeList", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="asyncInitializeList", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="asyncInitializeList", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="asyncInitializeList", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="asyncInitializeList", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="asyncInitializeList", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="asyncInitializeList", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="asyncInitializeList", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="asyncInitializeList", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<asyncInitializeListResponse> asyncInitializeListAsync(asyncInitializeListRequest request);
        
        // CODEGEN: Generating message contract since the operation asyncSearch is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="asyncSearch", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="asyncSearch", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="asyncSearch", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="asyncSearch", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="asyncSearch", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="asyncSearch", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="asyncSearch", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="asyncSearch", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="asyncSearch", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<asyncSearchResponse> asyncSearchAsync(asyncSearchRequest request);
        
        // CODEGEN: Generating message contract since the operation getAsyncResult is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="getAsyncResult", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="getAsyncResult", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="getAsyncResult", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="getAsyncResult", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="getAsyncResult", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="getAsyncResult", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="getAsyncResult", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="getAsyncResult", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="getAsyncResult", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="getAsyncResult", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(AsyncFault), Action="getAsyncResult", Name="asyncFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<getAsyncResultResponse> getAsyncResultAsync(getAsyncResultRequest request);
        
        // CODEGEN: Generating message contract since the operation checkAsyncStatus is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="checkAsyncStatus", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="checkAsyncStatus", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="checkAsyncStatus", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="checkAsyncStatus", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="checkAsyncStatus", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="checkAsyncStatus", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="checkAsyncStatus", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(AsyncFault), Action="checkAsyncStatus", Name="asyncFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<checkAsyncStatusResponse> checkAsyncStatusAsync(checkAsyncStatusRequest request);
        
        // CODEGEN: Generating message contract since the operation getDeleted is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="getDeleted", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="getDeleted", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="getDeleted", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="getDeleted", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="getDeleted", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="getDeleted", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="getDeleted", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRecordCountFault), Action="getDeleted", Name="exceededRecordCountFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestSizeFault), Action="getDeleted", Name="exceededRequestSizeFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="getDeleted", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<getDeletedResponse> getDeletedAsync(getDeletedRequest request);
        
        // CODEGEN: Generating message contract since the operation getAccountGovernanceInfo is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="getAccountGovernanceInfo", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="getAccountGovernanceInfo", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="getAccountGovernanceInfo", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="getAccountGovernanceInfo", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="getAccountGovernanceInfo", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="getAccountGovernanceInfo", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="getAccountGovernanceInfo", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="getAccountGovernanceInfo", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<getAccountGovernanceInfoResponse> getAccountGovernanceInfoAsync(getAccountGovernanceInfoRequest request);
        
        // CODEGEN: Generating message contract since the operation getIntegrationGovernanceInfo is neither RPC nor document wrapped.
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.OperationContractAttribute(Action="getIntegrationGovernanceInfo", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(InsufficientPermissionFault), Action="getIntegrationGovernanceInfo", Name="insufficientPermissionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidSessionFault), Action="getIntegrationGovernanceInfo", Name="invalidSessionFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidCredentialsFault), Action="getIntegrationGovernanceInfo", Name="invalidCredentialsFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededConcurrentRequestLimitFault), Action="getIntegrationGovernanceInfo", Name="exceededConcurrentRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededRequestLimitFault), Action="getIntegrationGovernanceInfo", Name="exceededRequestLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(ExceededUsageLimitFault), Action="getIntegrationGovernanceInfo", Name="exceededUsageLimitFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.FaultContractAttribute(typeof(UnexpectedErrorFault), Action="getIntegrationGovernanceInfo", Name="unexpectedErrorFault", Namespace="urn:faults_2020_1.platform.webservices.netsuite.com")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRef))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SoapFault))]
        System.Threading.Tasks.Task<getIntegrationGovernanceInfoResponse> getIntegrationGovernanceInfoAsync(getIntegrationGovernanceInfoRequest request);
    }
}
