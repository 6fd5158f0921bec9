using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ActCloud.Api
{
    internal class ActCloudOpportunitiesRrt : ActCloudRelatedRecordType
    {
        public ActCloudOpportunitiesRrt(ActCloudAddin addin) : base(addin, "opportunities", "Opportunity", RelatedDataKind.Child)
        {
        }

        internal override string PopPath => "Opportunities/OpportunityDetail.aspx";

        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "name", "name"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "stage", "stage"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "id"),
        };
    }
}
