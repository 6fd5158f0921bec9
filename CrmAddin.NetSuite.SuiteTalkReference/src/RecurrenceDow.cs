namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    using System.Xml.Serialization;
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.common_2020_1.platform.webservices.netsuite.com")]
    public enum RecurrenceDow {
        
        /// <remarks/>
        _sunday,
        
        /// <remarks/>
        _monday,
        
        /// <remarks/>
        _tuesday,
        
        /// <remarks/>
        _wednesday,
        
        /// <remarks/>
        _thursday,
        
        /// <remarks/>
        _friday,
        
        /// <remarks/>
        _saturday,
    }
}
