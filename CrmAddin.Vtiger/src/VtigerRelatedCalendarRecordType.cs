/*
 * Describes calendar entries as a child kind of related record, with showing enabled and a field
 * table whose title comes from the subject key and whose date comes from the creation time.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Vtiger
{
    internal class VtigerRelatedCalendarRecordType : VtigerRelatedDataType
    {
        internal VtigerRelatedCalendarRecordType(VtigerAddin addin) : base(addin, "Calendar", "Calendar", RelatedDataKind.Child)
        {
        }

        public override bool SupportsShow => true;

        /// <summary>
        /// Id values come back as the type name, a slash and the JSON id, and the Icon key stays
        /// unused because icons come from addin images.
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
