/*
 * Describes tasks related to a record for the shared HighLevelRelatedDataType logic, with Id,
 * icon, title, body and due date. Showing is turned off in the UI, and "?view=task" is the pop
 * path.
 */
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Util;

namespace CrmAddin.HighLevel.Api
{
    internal class HighLevelRelatedTaskRecordType : HighLevelRelatedDataType
    {
        // As no ID for the related entity this stops the UI trying to show it
        public override bool SupportsShow => false;

        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[]
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Task Name", "title"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Notes", "body"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Due Date", "dueDate")
        };

        internal override string PopPath => "?view=task";

        /// <summary>
        /// The base gets ":id/tasks" and "Tasks", so Ids become "Tasks/&lt;id&gt;" and the icon key
        /// is "Tasks". The kind is Activity, the same as for appointments.
        /// </summary>
        internal HighLevelRelatedTaskRecordType(HighLevelAddin addin) : base(addin, ":id/tasks", "Tasks", RelatedDataKind.Activity)
        {
        }
    }
}
