#pragma warning disable 1591

namespace CrmAddin.NetSuite.SuiteTalk
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.core_2024_2.platform.webservices.netsuite.com")]
    public enum GetAllRecordType {
        
        budgetCategory,
        
        campaignAudience,
        
        campaignCategory,
        
        campaignChannel,
        
        campaignFamily,
        
        campaignOffer,
        
        campaignSearchEngine,
        
        campaignSubscription,
        
        campaignVertical,
        
        currency,
        
        leadSource,
        
        state,
        
        supportCaseIssue,
        
        supportCaseOrigin,
        
        supportCasePriority,
        
        supportCaseStatus,
        
        supportCaseType,
        
        taxAcct,
    }
}
#pragma warning restore 1591
