namespace CrmAddin.NetSuite.SuiteTalkReference.SuiteTalk_2020_1 {
    using System.Xml.Serialization;
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.accounting_2020_1.lists.webservices.netsuite.com")]
    public enum PaymentCardBrand {
        
        /// <remarks/>
        _amex,
        
        /// <remarks/>
        _cirrus,
        
        /// <remarks/>
        _dinersClub,
        
        /// <remarks/>
        _discover,
        
        /// <remarks/>
        _jcb,
        
        /// <remarks/>
        _laser,
        
        /// <remarks/>
        _localCard,
        
        /// <remarks/>
        _maestro,
        
        /// <remarks/>
        _masterCard,
        
        /// <remarks/>
        _solo,
        
        /// <remarks/>
        _unionPay,
        
        /// <remarks/>
        _visa,
    }
}
