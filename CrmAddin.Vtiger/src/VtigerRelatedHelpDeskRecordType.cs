/*
 * Describes help desk tickets as a child kind of related record with showing enabled; unlike most
 * sibling types, its title is read from the ticket_title key rather than subject.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Vtiger
{
    internal class VtigerRelatedHelpDeskRecordType : VtigerRelatedDataType
    {
        internal VtigerRelatedHelpDeskRecordType(VtigerAddin addin) : base(addin, "HelpDesk", "HelpDesk", RelatedDataKind.Child)
        {
        } 
        public override bool SupportsShow => true;

        /// <summary>
        /// If the base read of a description, title or date throws, the shared override returns
        /// null instead of failing.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[]
          {
                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "ticket_title"),
                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "description"),
                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "createdtime")
                               };

    }
}
