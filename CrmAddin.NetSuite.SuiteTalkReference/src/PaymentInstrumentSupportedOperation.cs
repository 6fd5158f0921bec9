namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    using System.Xml.Serialization;
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.accounting_2020_1.lists.webservices.netsuite.com")]
    public enum PaymentInstrumentSupportedOperation {
        
        /// <remarks/>
        _authorization,
        
        /// <remarks/>
        _capture,
        
        /// <remarks/>
        _sale,
        
        /// <remarks/>
        _credit,
        
        /// <remarks/>
        _refund,
        
        /// <remarks/>
        _override,
        
        /// <remarks/>
        _void,
        
        /// <remarks/>
        _refresh,
    }
}
