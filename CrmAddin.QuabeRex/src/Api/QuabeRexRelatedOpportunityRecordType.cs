/*
 * Child related type listing opportunities, which cannot be shown. The title is the opportunity
 * type and the description is its status.
 */
using System;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.QuabeRex.Api
{
    internal class QuabeRexRelatedOpportunityRecordType : QuabeRexRelatedDataType
    {
        public override bool SupportsShow => false;
        /// <summary>
        /// The Icon property is never read; the base picks the image from the name "Opportunities".
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[]
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "opportunity_id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Opportunity Type", "opportunity_type"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Notes", "opportunity_status")
        };

        /// <summary>
        /// Ids come out as "Opportunities/{opportunity_id}".
        /// </summary>
        internal QuabeRexRelatedOpportunityRecordType(QuabeRexAddin addin) : base(addin, "opportunities", "Opportunities", RelatedDataKind.Child)
        {
        }
    }
}
