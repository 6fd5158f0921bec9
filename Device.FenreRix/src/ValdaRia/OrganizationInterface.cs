namespace ValdaRia
{
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://4psa.com/Organization/5.2.5", ConfigurationName="ValdaRia.OrganizationInterface")]
    [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(CommonPL))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OrganizationInfo))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(QuickStats))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(CallCostInfo))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(CallReport))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(CustomAlert))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DeviceInfo))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Agent))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(FaxCenter))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(CallRecording))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Conference))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Voicemail))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PhoneCallerIDInfo))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ExtendedExtensionInfo))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(shareBetween))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(share))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PublicNoInfo))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Recharge1))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ChargingPlanInfo))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ChargingPackage))]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ChargingPackageList))]
    public interface OrganizationInterface
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/Organization/5.2.5:updateOrganizationPLIn", ReplyAction="*")]
        System.Threading.Tasks.Task<UpdateOrganizationPLResponse> UpdateOrganizationPLAsync(UpdateOrganizationPLRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/Organization/5.2.5:addOrganizationIn", ReplyAction="*")]
        System.Threading.Tasks.Task<AddOrganizationResponse1> AddOrganizationAsync(AddOrganizationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/Organization/5.2.5:editOrganizationIn", ReplyAction="*")]
        System.Threading.Tasks.Task<EditOrganizationResponse> EditOrganizationAsync(EditOrganizationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/Organization/5.2.5:setOrganizationStatusIn", ReplyAction="*")]
        System.Threading.Tasks.Task<SetOrganizationStatusResponse> SetOrganizationStatusAsync(SetOrganizationStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/Organization/5.2.5:setOrganizationCpAccessIn", ReplyAction="*")]
        System.Threading.Tasks.Task<SetOrganizationCpAccessResponse> SetOrganizationCpAccessAsync(SetOrganizationCpAccessRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/Organization/5.2.5:getOrganizationsIn", ReplyAction="*")]
        System.Threading.Tasks.Task<GetOrganizationsResponse1> GetOrganizationsAsync(GetOrganizationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/Organization/5.2.5:getOrganizationDetailsIn", ReplyAction="*")]
        System.Threading.Tasks.Task<GetOrganizationDetailsResponse1> GetOrganizationDetailsAsync(GetOrganizationDetailsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/Organization/5.2.5:delOrganizationIn", ReplyAction="*")]
        System.Threading.Tasks.Task<DelOrganizationResponse> DelOrganizationAsync(DelOrganizationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/Organization/5.2.5:setOrganizationPLIn", ReplyAction="*")]
        System.Threading.Tasks.Task<SetOrganizationPLResponse> SetOrganizationPLAsync(SetOrganizationPLRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/Organization/5.2.5:getOrganizationPLIn", ReplyAction="*")]
        System.Threading.Tasks.Task<GetOrganizationPLResponse1> GetOrganizationPLAsync(GetOrganizationPLRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/Organization/5.2.5:moveOrganizationsIn", ReplyAction="*")]
        System.Threading.Tasks.Task<MoveOrganizationsResponse> MoveOrganizationsAsync(MoveOrganizationsRequest request);
    }
}
