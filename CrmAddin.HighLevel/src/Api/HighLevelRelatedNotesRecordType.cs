/*
 * Describes notes related to a record, with Id, icon, body text and date added but no title field.
 * The UI cannot show these records, and the type passes ":id/notes" and "Notes" to the shared
 * base.
 */
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Util;

namespace CrmAddin.HighLevel.Api
{
    internal class HighLevelRelatedNotesRecordType : HighLevelRelatedDataType
    {
        // As no ID for the related entity this stops the UI trying to show it
        public override bool SupportsShow => false;

        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[]
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Notes", "body"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date Added", "dateAdded")
        };

        internal override string PopPath => "?view=note";

        /// <summary>
        /// Unlike tasks and appointments, notes are registered with RelatedDataKind.Child rather
        /// than Activity.
        /// </summary>
        internal HighLevelRelatedNotesRecordType(HighLevelAddin addin) : base(addin, ":id/notes", "Notes", RelatedDataKind.Child)
        {
        }
    }
}
