using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ActCloud.Api
{
    internal class ActCloudTasksRrt : ActCloudRelatedRecordType
    {
        public ActCloudTasksRrt(ActCloudAddin addin) : base(addin, "activities", "Task", RelatedDataKind.Activity)
        {
        }

        internal override string DateField => "startTime";

        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "subject", "subject"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "details", "details"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "startTime", "startTime"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "id"),
        };
    }
}
