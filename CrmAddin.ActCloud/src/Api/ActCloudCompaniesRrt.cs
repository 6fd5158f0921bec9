using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ActCloud.Api
{
    internal class ActCloudCompaniesRrt : ActCloudRelatedRecordType
    {
        public ActCloudCompaniesRrt(ActCloudAddin addin) : base(addin, "companies", "Company", RelatedDataKind.Child)
        {
        }

        internal override string PopPath => "Companies/CompanyDetail.aspx";

        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "name", "name"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "description", "description"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "id"),
        };
    }
}
