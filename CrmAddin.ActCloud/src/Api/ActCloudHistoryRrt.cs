using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ActCloud.Api
{
    internal class ActCloudHistoryRrt : ActCloudRelatedRecordType
    {
        public ActCloudHistoryRrt(ActCloudAddin addin) : base(addin, "history", "History", RelatedDataKind.Activity)
        {
        }

        internal override string DateField => "startDateTime";

        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "regarding", "regarding"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "description", "description"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "startDateTime", "startDateTime"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "id"),
        };
    }
}
