/*
 * Describes the related list of child records read from the "salesOrders" entity and shown as
 * "Sales Orders". Each row shows the order number as its id, the customer name as its title, the
 * total including tax and the order date.
 */
namespace CrmAddin.BusinessCentral
{
    using System.Drawing;

    using Newtonsoft.Json.Linq;

    using IXRIRIX.Common.CrmAddin;

    internal class BusinessCentralRelatedSalesOrdersRecordType : BusinessCentralRelatedDataType
    {
        /// <summary>
        /// The Icon entry's "Placeholder" property is never read, because the base type returns an
        /// image for Icon. The Id's "number" becomes the last segment of the composite id.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
            {
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "number"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Customer Name", "customerName"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Total Amount Including Tax", "totalAmountIncludingTax"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Order Date", "orderDate"),
            };

        /// <summary>
        /// The display name "Sales Orders" becomes "SalesOrders" for the icon lookup and leads each
        /// row id.
        /// </summary>
        internal BusinessCentralRelatedSalesOrdersRecordType(BusinessCentralAddin addin) : base(addin, "salesOrders", "Sales Orders", RelatedDataKind.Child)
        {
        }
    }
}
