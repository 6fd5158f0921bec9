using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.JobAdder.Api
{
  class JobAdderRelatedActivityRecordType : JobAdderRelatedDataType
  {
    /// <summary>
    /// Activities are listed only and cannot be opened.
    /// </summary>
    public override bool SupportsShow => false;


    /// <summary>
    /// The Placeholder row is never read from JSON, because the image comes from the base type's
    /// GetImage. The two Moniker rows show type and status.
    /// </summary>
    protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = {
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.RelatedRecordId,    "Id",            "activityId"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.RelatedRecordImage, "Placeholder",   "Placeholder"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.RelatedRecordTitle, "Activity Name", "activityName"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Moniker,            "Activity Type", "activityType"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Moniker,            "Status",        "status"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.CreatedAt,          "Created At",    "createdAt")
    };


    /// <summary>
    /// Name "Activity" becomes both the id prefix and the image name.
    /// </summary>
    internal JobAdderRelatedActivityRecordType(JobAdderAddin addin) :
      base(addin, ":id/activities", "Activity", RelatedDataKind.OneToMany)
    { }
  }
}
