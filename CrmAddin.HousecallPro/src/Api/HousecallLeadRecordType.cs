/*
 * Maps lead records from the "leads" endpoint into the shared related-record fields as Child
 * records, using a shorter field list than the estimate and job types.
 */
using CrmAddin.HousecallPro;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.HousecallPro.Api
{
    internal class HousecallLeadRecordType : HousecallRelatedRecordType
    {
        /// <summary>
        /// Leads carry no date field, so they have no date to be ordered by.
        /// </summary>
        public HousecallLeadRecordType(HousecallProAddin addin) : base(addin,  "leads", "Lead", RelatedDataKind.Child)
        {
        }

        /// <summary>
        /// There are four descriptors, with no DateTime entry as the estimate and job types have.
        /// The Description role shows the company name, and the Other role reads the top-level
        /// number field.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; }
            = new[]
            {
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Company Name","company_name"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Number", "number"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon","placeholder")
            };
    }
}
