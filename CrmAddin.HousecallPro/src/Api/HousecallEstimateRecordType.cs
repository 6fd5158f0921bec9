/*
 * Maps estimate records from the "estimates" endpoint into the shared related-record fields as
 * Child records, with the field list below supplying each role's label and source path.
 */
using CrmAddin.HousecallPro;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.HousecallPro.Api
{
    internal class HousecallEstimateRecordType : HousecallRelatedRecordType
    {
        /// <summary>
        /// Estimates appear as related entities, not main account activity.
        /// </summary>
        public HousecallEstimateRecordType(HousecallProAddin addin) : base(addin, "estimates", "Estimate", RelatedDataKind.Child)
        {
        }
        /// <summary>
        /// Each descriptor pairs a well-known role, a display label and a path into the record
        /// JSON. The Id is read from element 0 of the options array rather than a top-level id, and
        /// the Description shows the work status.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; }
            = new[]
            {
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "options[0].id"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Updated At","updated_at"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Work Status","work_status"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Estimate Number", "estimate_number"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon","placeholder")
            };
    }
}
