/*
 * Defines previous employments as a related record type of candidates, built the same way as the
 * education type. A request path with an :id segment and a display name go to the base class, and
 * Fields maps each well-known slot to a label and a key.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Adapt.Api
{
    internal class AdaptCandidateRelatedEmploymentRecordType : AdaptRelatedDataType
    {
        /// <summary>
        /// The Icon slot takes the literal Placeholder, and the other keys share the ASSIG_GEN
        /// prefix requested by INCLUDE.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new CrmRelatedRecordFieldDescriptor[]
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Job Title", "ASSIG_GEN.JOB_TITLE"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Notes", "ASSIG_GEN.NOTES"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "End Date", "ASSIG_GEN.END_DT")
        };

        /// <summary>
        /// Uses the same kind as the education type, so both appear with candidate
        /// records.
        /// </summary>
        internal AdaptCandidateRelatedEmploymentRecordType(AdaptAddin addin)
            : base(addin, "v1/candidates/:id/prev-employments?INCLUDE=ASSIG_GEN", "Previous Employment", RelatedDataKind.Child)
        {
        }
    }
}
