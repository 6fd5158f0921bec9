/*
 * Defines the candidate's assignment and reference related-record types. Each lists its fields
 * with the JSON path read for each one. Each also gives the base a request URL whose ":id" stands
 * for the candidate's id. Their shared base supplies the icon from an image rather than from the
 * JSON.
 */
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Adapt.Api
{
    /// <summary>
    /// Related-record types for candidates. The type image comes from the type name with spaces
    /// removed.
    /// </summary>
    internal abstract class AdaptRelatedDataType : CrmRelatedRecordType
    {
        protected AdaptRelatedDataType(AdaptAddin addin, string id, string name, RelatedDataKind relationKind)
            : base(addin, id, name, relationKind)
        {
        }

        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            // For the icon field the descriptor's path is not read. The image is looked up by the
            // type's name with spaces removed, so "Assignment" stays "Assignment" and a name such
            // as "Work History" would become "WorkHistory".
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
            {
                return AdaptAddin.GetImage(Name.Replace(" ", ""));
            }

            // Every other field is left to the base type's lookup by path.
            return base.GetFieldValue(descriptor, json);
        }
    }

    internal class AdaptCandidateRelatedAssignmentRecordType : AdaptRelatedDataType
    {
        /// <summary>
        /// The paths under ASSIG_GEN come from the INCLUDE=ASSIG_GEN part of the request URL.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Job Title", "ASSIG_GEN.JOB_TITLE"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Notes", "ASSIG_GEN.NOTES"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Start Date", "ASSIG_GEN.START_DT"),
        };

        /// <summary>
        /// ":id" in the URL is the slot for the candidate's id.
        /// </summary>
        internal AdaptCandidateRelatedAssignmentRecordType(AdaptAddin addin) : base(addin, "v1/assignments?candid=:id&INCLUDE=ASSIG_GEN", "Assignment", RelatedDataKind.Child)
        { }
    }

    internal class AdaptCandidateRelatedReferenceRecordType : AdaptRelatedDataType
    {
        /// <summary>
        /// The paths under REF_GENERAL come from the INCLUDE in the URL. References define no date
        /// field.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Contact", "REF_GENERAL.CONTACT"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Client", "REF_GENERAL.CLIENT")
        };

        /// <summary>
        /// References are fetched as a sub-resource of the candidate.
        /// </summary>
        internal AdaptCandidateRelatedReferenceRecordType(AdaptAddin addin) : base(addin, "v1/candidates/:id/references?INCLUDE=REF_GENERAL", "Reference", RelatedDataKind.Child)
        { }
    }
}
