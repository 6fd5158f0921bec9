/*
 * Lists a person's JobAdder job applications as activity-kind related records, reading id, job
 * title, reference, status name and creation time from each application's JSON.
 */
using IXRIRIX.Common.CrmAddin;


namespace CrmAddin.JobAdder.Api
{
  class JobAdderRelatedJobApplicationRecordType : JobAdderRelatedDataType
  {
    /// <summary>
    /// Status reads the dotted path status.name, not a plain status property as activities do.
    /// </summary>
    protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = {
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id,    "Id",            "applicationId"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder",   "Placeholder"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Job Title",     "jobTitle"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description,            "Job Reference", "jobReference"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description,            "Status",        "status.name"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime,          "Created At",    "createdAt")
    };


    /// <summary>
    /// Because the name contains a space, ids keep it, as in "Job Applications/5", while the image
    /// name drops it.
    /// </summary>
    internal JobAdderRelatedJobApplicationRecordType(JobAdderAddin addin) :
      base(addin, ":id/applications", "Job Applications", RelatedDataKind.Activity)
    { }
  }
}
