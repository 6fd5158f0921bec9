#pragma warning disable 1591

namespace CrmAddin.NetSuite.SuiteTalk
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.scheduling_2024_2.activities.webservices.netsuite.com")]
    public enum PhoneCallReminderMinutes {
        
        _0minutes,
        
        _10minutes,
        
        _12hours,
        
        _15minutes,
        
        _1day,
        
        _1hour,
        
        _1week,
        
        _2days,
        
        _2hours,
        
        _30minutes,
        
        _3days,
        
        _3hours,
        
        _4hours,
        
        _5hours,
        
        _5minutes,
        
        _8hours,
    }
}
#pragma warning restore 1591
