using IXRIRIX.Common.CrmAddin;


namespace CrmAddin.JobAdder.Api
{
  class JobAdderRelatedJobRecordType : JobAdderRelatedDataType
  {
    /// <summary>
    /// The dotted paths read nested objects, for example "company.name". If one is missing, the
    /// base type returns null for that field.
    /// </summary>
    protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = {
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id,    "Id",            "jobId"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder",   "Placeholder"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Job Title",     "jobTitle"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description,            "Location",      "location.name"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description,            "Company",       "company.name"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description,            "Status",        "status.name"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime,          "Created At",    "createdAt")
    };


    /// <summary>
    /// Unlike the other related types, which are activities, this one is declared Child, so its
    /// jobs are listed under the type name. Name "Jobs" becomes the id prefix and image name.
    /// </summary>
    internal JobAdderRelatedJobRecordType(JobAdderAddin addin) :
      base(addin, ":id/jobs", "Jobs", RelatedDataKind.Child)
    { }
  }
}
