#pragma warning disable 1591

namespace CrmAddin.NetSuite.SuiteTalk
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.core_2024_2.platform.webservices.netsuite.com")]
    public enum InitializeRefType {
        
        assemblyItem,
        
        assemblyBuild,
        
        cashSale,
        
        creditMemo,
        
        customer,
        
        customerDeposit,
        
        customPurchase,
        
        customSale,
        
        employee,
        
        estimate,
        
        interCompanyTransferOrder,
        
        invoice,
        
        location,
        
        lotNumberedAssemblyItem,
        
        opportunity,
        
        purchaseOrder,
        
        purchaseRequisition,
        
        returnAuthorization,
        
        salesOrder,
        
        serializedAssemblyItem,
        
        transferOrder,
        
        vendor,
        
        vendorBill,
        
        vendorReturnAuthorization,
        
        workOrder,
    }
}
#pragma warning restore 1591
