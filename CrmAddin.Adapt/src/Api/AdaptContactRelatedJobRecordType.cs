using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Adapt.Api
{
    /// <summary>
    /// Related-record type listing a contact's jobs, with the JOB_GEN group requested inline.
    /// </summary>
    internal class AdaptContactRelatedJobRecordType : AdaptRelatedDataType
    {
        /// <summary>
        /// Unlike the candidate types, the icon slot here carries the job type instead of a
        /// fixed value.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new CrmRelatedRecordFieldDescriptor[]
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Type", "JOB_GEN.JOB_TYPE"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Title", "JOB_GEN.JOB_TITLE"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Comments/Notes", "JOB_GEN.COMM_NOTE_AW"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Start Date", "JOB_GEN.START_DT")
        };

        /// <summary>
        /// Contact jobs still pass RelatedDataKind.Child, as the candidate types do.
        /// </summary>
        internal AdaptContactRelatedJobRecordType(AdaptAddin addin)
            : base(addin, "v1/contacts/:id/jobs?INCLUDE=JOB_GEN", "Job", RelatedDataKind.Child)
        {
        }
    }
}
