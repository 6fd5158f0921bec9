#pragma warning disable 1591

namespace CrmAddin.NetSuite.SuiteTalk
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.core_2024_2.platform.webservices.netsuite.com")]
    public enum GetCustomizationType {
        
        crmCustomField,
        
        customList,
        
        customRecordType,
        
        customSegment,
        
        customTransactionType,
        
        entityCustomField,
        
        itemCustomField,
        
        itemNumberCustomField,
        
        itemOptionCustomField,
        
        otherCustomField,
        
        transactionBodyCustomField,
        
        transactionColumnCustomField,
    }
}
#pragma warning restore 1591
