using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ActCloud.Api
{
    internal class ActCloudNotesRrt : ActCloudRelatedRecordType
    {
        public ActCloudNotesRrt(ActCloudAddin addin) : base(addin, "notes", "Note", RelatedDataKind.Activity)
        {
        }

        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "noteText", "noteText"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "noteText", "noteText"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "created", "created"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "id"),
        };
    }
}
