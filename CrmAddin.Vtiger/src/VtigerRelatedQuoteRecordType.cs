/*
 * Describes quotes as a child kind of related record with showing enabled and the standard
 * five-field table, with the title taken from subject and the date from the creation time.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Vtiger
{
    internal class VtigerRelatedQuoteRecordType : VtigerRelatedDataType
    {
        internal VtigerRelatedQuoteRecordType(VtigerAddin addin) : base(addin, "Quotes", "Quotes", RelatedDataKind.Child)
        {
        } 
        public override bool SupportsShow => true;

        /// <summary>
        /// If Name is "Quotes" and the JSON id is 7, the Id field reads back as "Quotes/7"; the
        /// Icon entry's key is passed over in favour of an addin image.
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
