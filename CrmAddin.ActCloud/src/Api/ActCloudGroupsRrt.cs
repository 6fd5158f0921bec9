using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ActCloud.Api
{
    internal class ActCloudGroupsRrt : ActCloudRelatedRecordType
    {
        public ActCloudGroupsRrt(ActCloudAddin addin) : base(addin, "groups", "Group", RelatedDataKind.Child)
        {
        }

        internal override string PopPath => "Groups/GroupDetail.aspx";

        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "name", "name"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "description", "description"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "id"),
        };
    }
}
