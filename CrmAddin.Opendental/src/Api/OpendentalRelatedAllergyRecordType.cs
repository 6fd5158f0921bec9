/*
 * Describes a patient's allergy records for display next to the patient. The base class builds the
 * Title from the name and AllergyNum, for example "Allergy/12", and looks up the icon under the
 * key "Allergy". It is the only related type here of the Child kind; the others are activities.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;

namespace CrmAddin.Opendental.Api
{
    /// <summary>
    /// Rash and the defDescription value both show as Description fields. A field that cannot be
    /// read shows as null instead of raising an error.
    /// </summary>
    internal class OpendentalRelatedAllergyRecordType : OpendentalRelatedDataType
    {
        /// <summary>
        /// Allergy data is shown as a card, not a list.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
            new[]
            {
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Id", "AllergyNum"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Allergy", "defDescription"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description,"Rash","Rash"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime,"Date Adverse Reaction","DateAdverseReaction")
            };

        /// <summary>
        /// Endpoint filtered by PatNum through the ":id" placeholder.
        /// </summary>
        internal OpendentalRelatedAllergyRecordType(OpendentalAddin addin) : base(addin, "allergies?PatNum=:id", "Allergy", RelatedDataKind.Child) { }
    }
}
