/*
 * Lists the notes of one company as Child related records, read from a path with the company id in
 * place of :id rather than from a conditions query.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ConnectWise
{
    class ConnectWiseRelatedCompanyNoteRecordType : ConnectWiseRelatedDataType
    {
        /// <summary>
        /// Show is turned off for notes, and their date comes from _info.lastUpdated instead of
        /// dateStart.
        /// </summary>
        public override bool SupportsShow => false;

        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[]
            {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Text", "text"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "_info.lastUpdated"),
            };

        internal ConnectWiseRelatedCompanyNoteRecordType(ConnectWiseAddin addin)
            : base(addin, $"{ConnectWiseSettings.CompanyUrlPath}/companies/:id/notes", "Note", RelatedDataKind.Child){;}
    }
}
