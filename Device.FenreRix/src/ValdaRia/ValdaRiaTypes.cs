namespace ValdaRia {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://4psa.com/GlobalOpMessages.xsd/5.2.5")]
    public enum LinkedOpResponseOperationResult {
        
        success,
        
        failure,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/ServiceProviderMessages.xsd/5.2.5")]
    public enum ItemChoiceType50 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:ID")]
        ID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:identifier")]
        identifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/ServiceProviderMessages.xsd/5.2.5")]
    public enum ItemChoiceType46 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:ID")]
        ID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:identifier")]
        identifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/ServiceProviderMessages.xsd/5.2.5")]
    public enum ItemChoiceType49 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:ID")]
        ID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:identifier")]
        identifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/ServiceProviderMessages.xsd/5.2.5")]
    public enum ItemChoiceType48 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/AccountData.xsd/5.2.5:parentID")]
        parentID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/AccountData.xsd/5.2.5:parentIdentifier")]
        parentIdentifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/ServiceProviderMessages.xsd/5.2.5")]
    public enum ItemChoiceType47 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:ID")]
        ID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:identifier")]
        identifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/ReportMessages.xsd/5.2.5")]
    public enum ItemChoiceType45 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/ReportData.xsd/5.2.5:login")]
        login,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/ReportData.xsd/5.2.5:userID")]
        userID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/ReportData.xsd/5.2.5:userIdentifier")]
        userIdentifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/ReportMessages.xsd/5.2.5")]
    public enum ItemChoiceType44 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/ReportData.xsd/5.2.5:userID")]
        userID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/ReportData.xsd/5.2.5:userIdentifier")]
        userIdentifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/ReportMessages.xsd/5.2.5")]
    public enum ItemChoiceType43 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/ReportData.xsd/5.2.5:login")]
        login,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/ReportData.xsd/5.2.5:userID")]
        userID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/ReportData.xsd/5.2.5:userIdentifier")]
        userIdentifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/PBXMessages.xsd/5.2.5")]
    public enum ItemChoiceType42 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/PBXData.xsd/5.2.5:deviceID")]
        deviceID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/PBXData.xsd/5.2.5:serial")]
        serial,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/PBXMessages.xsd/5.2.5")]
    public enum ItemChoiceType41 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userID")]
        userID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userIdentifier")]
        userIdentifier,
        
        ownerID,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/PBXMessages.xsd/5.2.5")]
    public enum ItemChoiceType40 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userID")]
        userID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userIdentifier")]
        userIdentifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/BillingMessages.xsd/5.2.5")]
    public enum ItemChoiceType4 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userID")]
        userID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userIdentifier")]
        userIdentifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/PBXMessages.xsd/5.2.5")]
    public enum ItemChoiceType39 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userID")]
        userID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userIdentifier")]
        userIdentifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/PBXMessages.xsd/5.2.5")]
    public enum ItemChoiceType38 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userID")]
        userID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userIdentifier")]
        userIdentifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/PBXMessages.xsd/5.2.5")]
    public enum ItemChoiceType37 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userID")]
        userID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userIdentifier")]
        userIdentifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/PBXMessages.xsd/5.2.5")]
    public enum ItemChoiceType36 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userID")]
        userID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userIdentifier")]
        userIdentifier,
        
        userLogin,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/PBXMessages.xsd/5.2.5")]
    public enum ItemChoiceType35 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userID")]
        userID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userIdentifier")]
        userIdentifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/PBXMessages.xsd/5.2.5")]
    public enum ItemChoiceType34 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userID")]
        userID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userIdentifier")]
        userIdentifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/PBXMessages.xsd/5.2.5")]
    public enum ItemChoiceType33 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userID")]
        userID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userIdentifier")]
        userIdentifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/PBXMessages.xsd/5.2.5")]
    public enum ItemChoiceType32 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userID")]
        userID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userIdentifier")]
        userIdentifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/PBXMessages.xsd/5.2.5")]
    public enum ItemChoiceType31 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userID")]
        userID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userIdentifier")]
        userIdentifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/OrganizationMessages.xsd/5.2.5")]
    public enum ItemChoiceType30 {
        
        serviceProviderID,
        
        serviceProviderIdentifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/UserMessages.xsd/5.2.5")]
    public enum ItemChoiceType51 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:ID")]
        ID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:identifier")]
        identifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/UserMessages.xsd/5.2.5")]
    public enum ItemChoiceType52 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:ID")]
        ID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:identifier")]
        identifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/UserMessages.xsd/5.2.5")]
    public enum ItemChoiceType53 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:ID")]
        ID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:identifier")]
        identifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/UserMessages.xsd/5.2.5")]
    public enum ItemChoiceType54 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/AccountData.xsd/5.2.5:parentID")]
        parentID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/AccountData.xsd/5.2.5:parentIdentifier")]
        parentIdentifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/UserMessages.xsd/5.2.5")]
    public enum ItemChoiceType55 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:ID")]
        ID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:identifier")]
        identifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/BillingMessages.xsd/5.2.5")]
    public enum ItemChoiceType7 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userID")]
        userID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userIdentifier")]
        userIdentifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/ChannelMessages.xsd/5.2.5")]
    public enum ItemChoiceType9 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:extendedNumber")]
        extendedNumber,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userID")]
        userID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userIdentifier")]
        userIdentifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/ChannelMessages.xsd/5.2.5")]
    public enum ItemChoiceType8 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:extendedNumber")]
        extendedNumber,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userID")]
        userID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userIdentifier")]
        userIdentifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/ChannelMessages.xsd/5.2.5")]
    public enum ItemsChoiceType4 {
        
        ID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:extendedNumber")]
        extendedNumber,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:identifier")]
        identifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/ChannelMessages.xsd/5.2.5")]
    public enum ItemsChoiceType3 {
        
        count,
        
        didID,
        
        location,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/BillingMessages.xsd/5.2.5")]
    public enum ItemsChoiceType2 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userID")]
        userID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userIdentifier")]
        userIdentifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/BillingMessages.xsd/5.2.5")]
    public enum ItemsChoiceType1 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:ID")]
        ID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:identifier")]
        identifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/AccountMessages.xsd/5.2.5")]
    public enum ItemsChoiceType {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:ID")]
        ID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:identifier")]
        identifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/ReportMessages.xsd/5.2.5")]
    public enum ItemsChoiceType12 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/ReportData.xsd/5.2.5:interval")]
        interval,
        
        month,
        
        year,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/PBXMessages.xsd/5.2.5")]
    public enum ItemsChoiceType10 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:ID")]
        ID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userID")]
        userID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userIdentifier")]
        userIdentifier,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/PBXData.xsd/5.2.5:extensionType")]
        extensionType,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/PBXData.xsd/5.2.5:userLevel")]
        userLevel,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/PBXMessages.xsd/5.2.5")]
    public enum ItemsChoiceType11 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/PBXData.xsd/5.2.5:assignedOrganizationID")]
        assignedOrganizationID,
        
        assignedExtensions,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/ExtensionData.xsd/5.2.5")]
    public enum ItemsChoiceType5 {
        
        host,
        
        lockIP,
        
        port,
        
        register,
        
        sipTransport,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/ExtensionMessages.xsd/5.2.5")]
    public enum ItemsChoiceType6 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:ID")]
        ID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:extendedNumber")]
        extendedNumber,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:filter")]
        filter,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/OrganizationMessages.xsd/5.2.5")]
    public enum ItemsChoiceType7 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:ID")]
        ID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:identifier")]
        identifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/OrganizationMessages.xsd/5.2.5")]
    public enum ItemsChoiceType8 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:ID")]
        ID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:identifier")]
        identifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/PBXMessages.xsd/5.2.5")]
    public enum ItemsChoiceType9 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/PBXData.xsd/5.2.5:name")]
        name,
        
        value,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/BillingMessages.xsd/5.2.5")]
    public enum ItemChoiceType5 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:ID")]
        ID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:identifier")]
        identifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/BillingMessages.xsd/5.2.5")]
    public enum ItemChoiceType6 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userID")]
        userID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:userIdentifier")]
        userIdentifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/UserMessages.xsd/5.2.5")]
    public enum ItemChoiceType56 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/AccountData.xsd/5.2.5:parentID")]
        parentID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/AccountData.xsd/5.2.5:parentIdentifier")]
        parentIdentifier,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/AccountData.xsd/5.2.5:parentLogin")]
        parentLogin,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/UserMessages.xsd/5.2.5")]
    public enum ItemChoiceType57 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:ID")]
        ID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:identifier")]
        identifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/UserMessages.xsd/5.2.5")]
    public enum ItemChoiceType58 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:ID")]
        ID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:identifier")]
        identifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/ServiceProviderMessages.xsd/5.2.5")]
    public enum ItemsChoiceType13 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:ID")]
        ID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:identifier")]
        identifier,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false, Namespace="http://4psa.com/UserMessages.xsd/5.2.5")]
    public enum ItemsChoiceType14 {
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:ID")]
        ID,
        
        [System.Xml.Serialization.XmlEnumAttribute("http://4psa.com/Common.xsd/5.2.5:identifier")]
        identifier,
    }
}
