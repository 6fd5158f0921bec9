#pragma warning disable 1591

namespace CrmAddin.NetSuite.SuiteTalk
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.accounting_2024_2.lists.webservices.netsuite.com")]
    public enum AccountType {
        
        _accountsPayable,
        
        _accountsReceivable,
        
        _bank,
        
        _costOfGoodsSold,
        
        _creditCard,
        
        _deferredExpense,
        
        _deferredRevenue,
        
        _equity,
        
        _expense,
        
        _fixedAsset,
        
        _income,
        
        _longTermLiability,
        
        _nonPosting,
        
        _otherAsset,
        
        _otherCurrentAsset,
        
        _otherCurrentLiability,
        
        _otherExpense,
        
        _otherIncome,
        
        _statistical,
        
        _unbilledReceivable,
    }
}
#pragma warning restore 1591
