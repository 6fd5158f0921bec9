#pragma warning disable 1591

namespace CrmAddin.NetSuite.SuiteTalk
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.demandplanning_2024_2.transactions.webservices.netsuite.com")]
    public enum DayOfTheWeek {
        
        _sunday,
        
        _monday,
        
        _tuesday,
        
        _wednesday,
        
        _thursday,
        
        _friday,
        
        _saturday,
    }
}
#pragma warning restore 1591
