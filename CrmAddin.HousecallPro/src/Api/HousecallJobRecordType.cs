/*
 * Maps job records from the "jobs" endpoint into the shared related-record fields, passing
 * Activity as the kind where the other record types pass Child.
 */
using CrmAddin.HousecallPro;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.HousecallPro.Api
{
    internal class HousecallJobRecordType : HousecallRelatedRecordType
    {
        /// <summary>
        /// Unlike the other record types, jobs are shown as main account activity.
        /// </summary>
        public HousecallJobRecordType(HousecallProAddin addin) : base(addin, "jobs", "Job", RelatedDataKind.Activity)
        {
        }

        /// <summary>
        /// The DateTime role reads a nested path, scheduled_start inside schedule, rather than a
        /// top-level date. The Other role carries the invoice number, so its label differs from the
        /// other types' Other labels.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; }
            = new[]
            {
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Scheduled Start","schedule.scheduled_start"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description","description"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Invoice Number","invoice_number"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon","placeholder")
            };
    }
}
