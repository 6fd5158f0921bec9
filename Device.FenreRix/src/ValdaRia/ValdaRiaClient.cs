#pragma warning disable 1591

namespace ValdaRia {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://4psa.com/ServiceProvider/5.2.5", ConfigurationName="ValdaRia.ServiceProviderInterface")]
    public interface ServiceProviderInterface
    {
        
        // CODEGEN: Generating message contract since the operation updateServiceProviderPL is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/ServiceProvider/5.2.5:updateServiceProviderPLIn", ReplyAction="*")]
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
        System.Threading.Tasks.Task<UpdateServiceProviderPLResponse> UpdateServiceProviderPLAsync(UpdateServiceProviderPLRequest request);
        
        // CODEGEN: Generating message contract since the operation addServiceProvider is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/ServiceProvider/5.2.5:addServiceProviderIn", ReplyAction="*")]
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
        System.Threading.Tasks.Task<AddServiceProviderResponse1> AddServiceProviderAsync(AddServiceProviderRequest request);
        
        // CODEGEN: Generating message contract since the operation editServiceProvider is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/ServiceProvider/5.2.5:editServiceProviderIn", ReplyAction="*")]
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
        System.Threading.Tasks.Task<EditServiceProviderResponse> EditServiceProviderAsync(EditServiceProviderRequest request);
        
        // CODEGEN: Generating message contract since the operation setServiceProviderStatus is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/ServiceProvider/5.2.5:setServiceProviderStatusIn", ReplyAction="*")]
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
        System.Threading.Tasks.Task<SetServiceProviderStatusResponse> SetServiceProviderStatusAsync(SetServiceProviderStatusRequest request);
        
        // CODEGEN: Generating message contract since the operation setServiceProviderCpAccess is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/ServiceProvider/5.2.5:setServiceProviderCpAccessIn", ReplyAction="*")]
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
        System.Threading.Tasks.Task<SetServiceProviderCpAccessResponse> SetServiceProviderCpAccessAsync(SetServiceProviderCpAccessRequest request);
        
        // CODEGEN: Generating message contract since the operation getServiceProviders is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/ServiceProvider/5.2.5:getServiceProvidersIn", ReplyAction="*")]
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
        System.Threading.Tasks.Task<GetServiceProvidersResponse1> GetServiceProvidersAsync(GetServiceProvidersRequest request);
        
        // CODEGEN: Generating message contract since the operation getServiceProviderDetails is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/ServiceProvider/5.2.5:getServiceProviderDetailsIn", ReplyAction="*")]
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
        System.Threading.Tasks.Task<GetServiceProviderDetailsResponse> GetServiceProviderDetailsAsync(GetServiceProviderDetailsRequest request);
        
        // CODEGEN: Generating message contract since the operation delServiceProvider is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/ServiceProvider/5.2.5:delServiceProviderIn", ReplyAction="*")]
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
        System.Threading.Tasks.Task<DelServiceProviderResponse> DelServiceProviderAsync(DelServiceProviderRequest request);
        
        // CODEGEN: Generating message contract since the operation setServiceProviderPL is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/ServiceProvider/5.2.5:setServiceProviderPLIn", ReplyAction="*")]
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
        System.Threading.Tasks.Task<SetServiceProviderPLResponse> SetServiceProviderPLAsync(SetServiceProviderPLRequest request);
        
        // CODEGEN: Generating message contract since the operation getServiceProviderPL is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/ServiceProvider/5.2.5:getServiceProviderPLIn", ReplyAction="*")]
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
        System.Threading.Tasks.Task<GetServiceProviderPLResponse1> GetServiceProviderPLAsync(GetServiceProviderPLRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/OrganizationMessages.xsd/5.2.5")]
    public enum SetOrganizationPLOrganizationType {
        
        [System.Xml.Serialization.XmlEnumAttribute("0")]
        Item0,
        
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Item1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/PBXData.xsd/5.2.5")]
    public enum TemplateUserLevel {
        
        serviceProvider,
        
        organization,
        
        user,
        
        @extension,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/PBXData.xsd/5.2.5")]
    public enum TimeIntervalBlockType {
        
        interval,
        
        day,
    }
}
