/*
 * Lists the notes of one contact as Child related records; its fields match the company note type,
 * with text as title and _info.lastUpdated as date.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ConnectWise
{
    class ConnectWiseRelatedContactNoteRecordType : ConnectWiseRelatedDataType
    {
        public override bool SupportsShow => false;

        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[]
            {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Text", "text"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "_info.lastUpdated"),
            };

        /// <summary>
        /// The contacts/:id/notes path is built on CompanyUrlPath, not on a contact-specific
        /// setting.
        /// </summary>
        internal ConnectWiseRelatedContactNoteRecordType(ConnectWiseAddin addin)
            : base(addin, $"{ConnectWiseSettings.CompanyUrlPath}/contacts/:id/notes", "Note", RelatedDataKind.Child){;}
    }
}
