/*
 * Describes sales orders as a child kind of related record with showing enabled and a field table
 * that maps id, icon, subject, description and creation time to JSON keys.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Vtiger
{
    internal class VtigerSalesOrderRecordType : VtigerRelatedDataType
    {
        internal VtigerSalesOrderRecordType(VtigerAddin addin) : base(addin, "SalesOrder", "Sales Order", RelatedDataKind.Child)
        {
        } 
        public override bool SupportsShow => true;

        /// <summary>
        /// If Name is "Sales Order", the icon lookup strips the space and asks for image
        /// "SalesOrder", while ids read back as "Sales Order/" plus the JSON id.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[]
          {
                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "subject"),
                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "description"),
                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "createdtime")
                               };

    }
}
