namespace ValdaRia {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://4psa.com/Account/5.2.5", ConfigurationName="ValdaRia.AccountInterface")]
    public interface AccountInterface {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/Account/5.2.5:delAccountIn", ReplyAction="*")]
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
        System.Threading.Tasks.Task<DelAccountResponse> DelAccountAsync(DelAccountRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/Account/5.2.5:setAccountStatusIn", ReplyAction="*")]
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
        System.Threading.Tasks.Task<SetAccountStatusResponse> SetAccountStatusAsync(SetAccountStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://4psa.com/Account/5.2.5:linkAccountIn", ReplyAction="*")]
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
        System.Threading.Tasks.Task<LinkAccountResponse1> LinkAccountAsync(LinkAccountRequest request);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/ChannelMessages.xsd/5.2.5")]
    public enum AddChannelType {
        
        sip,
    }
}
