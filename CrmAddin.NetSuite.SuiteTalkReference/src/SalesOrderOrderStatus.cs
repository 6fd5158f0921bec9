namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    using System.Xml.Serialization;
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.sales_2020_1.transactions.webservices.netsuite.com")]
    public enum SalesOrderOrderStatus {
        
        /// <remarks/>
        _pendingApproval,
        
        /// <remarks/>
        _pendingFulfillment,
        
        /// <remarks/>
        _cancelled,
        
        /// <remarks/>
        _partiallyFulfilled,
        
        /// <remarks/>
        _pendingBillingPartFulfilled,
        
        /// <remarks/>
        _pendingBilling,
        
        /// <remarks/>
        _fullyBilled,
        
        /// <remarks/>
        _closed,
        
        /// <remarks/>
        _undefined,
    }
}
