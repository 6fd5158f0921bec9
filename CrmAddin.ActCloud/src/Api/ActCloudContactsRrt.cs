using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ActCloud.Api
{
    internal class ActCloudContactsRrt : ActCloudRelatedRecordType
    {
        public ActCloudContactsRrt(ActCloudAddin addin) : base(addin, "contacts", "Contact", RelatedDataKind.Child)
        {
        }

        internal override string PopPath => "Contacts/ContactDetail.aspx";

        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "fullName", "fullName"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "jobTitle", "jobTitle"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "id"),
        };
    }
}
