/*
 * Describes the related list of child records read from the "purchaseOrders" entity and shown as
 * "Purchase Orders". Each row shows the order number as its id, the vendor name as its title, the
 * total including tax and the order date.
 */
namespace CrmAddin.BusinessCentral
{
    using System.Drawing;

    using Newtonsoft.Json.Linq;

    using IXRIRIX.Common.CrmAddin;

    internal class BusinessCentralRelatedPurchaseOrdersRecordType : BusinessCentralRelatedDataType
    {
        /// <summary>
        /// The Icon entry's "Placeholder" property is never read, because the base type returns an
        /// image for Icon. The Id's "number" becomes the last segment of the composite id.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
            {
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "number"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Customer Name", "vendorName"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Total Amount Including Tax", "totalAmountIncludingTax"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Order Date", "orderDate")
            };

        /// <summary>
        /// "purchaseOrders" is the entity id and "Purchase Orders" the display name. The display
        /// name also names the icon image and starts each row id.
        /// </summary>
        internal BusinessCentralRelatedPurchaseOrdersRecordType(BusinessCentralAddin addin) : base(addin, "purchaseOrders", "Purchase Orders", RelatedDataKind.Child)
        {
        }
    }
}
