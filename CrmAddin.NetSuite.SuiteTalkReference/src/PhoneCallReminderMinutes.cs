namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    using System.Xml.Serialization;
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.scheduling_2020_1.activities.webservices.netsuite.com")]
    public enum PhoneCallReminderMinutes {
        
        /// <remarks/>
        _0minutes,
        
        /// <remarks/>
        _10minutes,
        
        /// <remarks/>
        _12hours,
        
        /// <remarks/>
        _15minutes,
        
        /// <remarks/>
        _1day,
        
        /// <remarks/>
        _1hour,
        
        /// <remarks/>
        _1week,
        
        /// <remarks/>
        _2days,
        
        /// <remarks/>
        _2hours,
        
        /// <remarks/>
        _30minutes,
        
        /// <remarks/>
        _3days,
        
        /// <remarks/>
        _3hours,
        
        /// <remarks/>
        _4hours,
        
        /// <remarks/>
        _5hours,
        
        /// <remarks/>
        _5minutes,
        
        /// <remarks/>
        _8hours,
    }
}
