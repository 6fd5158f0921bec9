/*
 * Defines education establishments as a related record type of candidates. It passes a request
 * path, a display name and the Child kind to AdaptRelatedDataType, and maps each well-known slot
 * to a label and a key.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Adapt.Api
{
    internal class AdaptCandidateRelatedEducationRecordType : AdaptRelatedDataType
    {
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new CrmRelatedRecordFieldDescriptor[]
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Establishment", "EDU_GEN.ESTABLISH"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Qualification", "EDU_GEN.QUAL"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "From Date", "EDU_GEN.DATE_FROM")
        };

        internal AdaptCandidateRelatedEducationRecordType(AdaptAddin addin)
            : base(addin, "v1/candidates/:id/educ-establishments?INCLUDE=EDU_GEN", "Education Establishment", RelatedDataKind.Child)
        {
        }
    }
}
