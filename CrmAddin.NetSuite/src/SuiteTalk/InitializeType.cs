#pragma warning disable 1591

namespace CrmAddin.NetSuite.SuiteTalk
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:types.core_2024_2.platform.webservices.netsuite.com")]
    public enum InitializeType {
        
        assemblyBuild,
        
        assemblyUnbuild,
        
        binWorksheet,
        
        cashRefund,
        
        cashSale,
        
        creditMemo,
        
        customerPayment,
        
        customerRefund,
        
        customPurchase,
        
        customSale,
        
        depositApplication,
        
        estimate,
        
        invoice,
        
        itemFulfillment,
        
        itemReceipt,
        
        inventoryTransfer,
        
        purchaseOrder,
        
        returnAuthorization,
        
        salesOrder,
        
        vendorBill,
        
        vendorCredit,
        
        vendorReturnAuthorization,
        
        vendorPayment,
        
        workOrder,
        
        workOrderIssue,
        
        workOrderCompletion,
        
        workOrderClose,
    }
}
#pragma warning restore 1591
