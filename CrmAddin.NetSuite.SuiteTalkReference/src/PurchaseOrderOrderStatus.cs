namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    using System.Xml.Serialization;
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.purchases_2020_1.transactions.webservices.netsuite.com")]
    public enum PurchaseOrderOrderStatus {
        
        /// <remarks/>
        _closed,
        
        /// <remarks/>
        _fullyBilled,
        
        /// <remarks/>
        _partiallyReceived,
        
        /// <remarks/>
        _pendingBillingPartiallyReceived,
        
        /// <remarks/>
        _pendingBilling,
        
        /// <remarks/>
        _pendingReceipt,
        
        /// <remarks/>
        _pendingSupervisorApproval,
        
        /// <remarks/>
        _rejectedBySupervisor,
    }
}
