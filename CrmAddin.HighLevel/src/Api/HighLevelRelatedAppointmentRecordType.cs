/*
 * Describes appointment records related to a record, for the shared HighLevelRelatedDataType logic
 * to read. It pairs each well-known field with a display label and a key string, marks the records
 * as not showable, and supplies "?view=appointment" as its pop path.
 */
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Util;

namespace CrmAddin.HighLevel.Api
{
    internal class HighLevelRelatedAppointmentRecordType : HighLevelRelatedDataType
    {
        // As no ID for the related entity this stops the UI trying to show it
        public override bool SupportsShow => false;

        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[]
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Appointment Name", "title"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Notes", "notes"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Due Date", "startTime")
        };

        internal override string PopPath => "?view=appointment";

        /// <summary>
        /// The base receives ":id/appointments" as id and "Appointments" as name, so the icon
        /// lookup uses "Appointments" and Ids read "Appointments/&lt;id&gt;".
        /// </summary>
        internal HighLevelRelatedAppointmentRecordType(HighLevelAddin addin) : base(addin, ":id/appointments", "Appointments", RelatedDataKind.Activity)
        {
        }
    }
}
