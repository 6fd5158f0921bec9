/*
 * Describes a person's JobAdder activities as related records: each descriptor maps a display
 * label to a JSON property, with Activity Type and Status both shown as descriptions and the
 * Placeholder icon entry replaced by an image in the shared base.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.JobAdder.Api
{
  class JobAdderRelatedActivityRecordType : JobAdderRelatedDataType
  {
    /// <summary>
    /// Activities can't be opened with Show.
    /// </summary>
    public override bool SupportsShow => false;


    protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = {
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id,    "Id",            "activityId"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder",   "Placeholder"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Activity Name", "activityName"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description,            "Activity Type", "activityType"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description,            "Status",        "status"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime,          "Created At",    "createdAt")
    };


    /// <summary>
    /// The name Activity becomes the id prefix, as in "Activity/7", and the image name.
    /// </summary>
    internal JobAdderRelatedActivityRecordType(JobAdderAddin addin) :
      base(addin, ":id/activities", "Activity", RelatedDataKind.Activity)
    { }
  }
}
