/*
 * Describes a lead's opportunities as a child related list: which JSON properties fill each
 * column, and a title built from the lead's name and its mx_Custom_1 company field.
 */
using IXRIRIX.Common.CrmAddin;
using static IXRIRIX.Common.CrmAddin.RelatedFieldWellKnownName;
using static IXRIRIX.Common.CrmAddin.RelatedDataKind;
using Newtonsoft.Json.Linq;

namespace CrmAddin.LeadSquared.Api
{
    class LeadSquaredRelatedOpportunitiesRecordType : LeadSquaredRelatedDataType
    {
        public override bool SupportsShow => false;

        public override string EntityListName => "List";

        /// <summary>
        /// The Title column has an empty path because GetFieldValue builds that value itself.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "OpportunityId"),
            new CrmRelatedRecordFieldDescriptor(Icon, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(Title, "Lead Description", ""),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Notes", "OpportunityNote"),
            new CrmRelatedRecordFieldDescriptor(Other, "Status", "Status"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Created At", "PACreatedOn"),
        };

        /// <summary>
        /// The id is an endpoint path template with a :id placeholder, and the name Opportunity
        /// also becomes the Id prefix.
        /// </summary>
        internal LeadSquaredRelatedOpportunitiesRecordType(LeadSquaredAddin addin) : base(addin, "OpportunityManagement.svc/GetOpportunitiesOfLead?leadId=:id", "Opportunity", Child)
        {
        }
        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == Title)
            {
                // Missing properties interpolate as empty text, e.g. FirstName Ann, LastName Lee
                // and no mx_Custom_1 give "Ann Lee " with a trailing space.
                return $"{json["FirstName"]} {json["LastName"]} {json["mx_Custom_1"]}";
            }
            // Other columns go through the base, which handles Icon, Id and read failures.
            return base.GetFieldValue(descriptor, json);
        }
    }
}
