namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    using System.Xml.Serialization;
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.sales_2020_1.transactions.webservices.netsuite.com")]
    public enum SalesOrderPaymentOperation {
        
        /// <remarks/>
        _authorization,
        
        /// <remarks/>
        _capture,
        
        /// <remarks/>
        _sale,
        
        /// <remarks/>
        _refund,
        
        /// <remarks/>
        _credit,
        
        /// <remarks/>
        _refresh,
        
        /// <remarks/>
        _void,
    }
}
