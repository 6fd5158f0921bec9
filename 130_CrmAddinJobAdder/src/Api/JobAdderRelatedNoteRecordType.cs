using IXRIRIX.Common.CrmAddin;


namespace CrmAddin.JobAdder.Api
{
  class JobAdderRelatedNoteRecordType : JobAdderRelatedDataType
  {
    /// <summary>
    /// Notes are listed only and cannot be opened.
    /// </summary>
    public override bool SupportsShow => false;

    /// <summary>
    /// The Placeholder row is filled by GetImage. The title shows the partial text, and reference
    /// and type appear as monikers.
    /// </summary>
    protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = {
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.RelatedRecordId,    "Id",         "noteId"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.RelatedRecordImage, "Placeholder","Placeholder"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.RelatedRecordTitle, "Notes",      "textPartial"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Moniker,            "Reference",  "reference"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Moniker,            "Type",       "type"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.CreatedAt,           "Created At", "createdAt")
    };


    /// <summary>
    /// Name "Notes" gives ids like "Notes/&lt;noteId&gt;" and the image name "Notes".
    /// </summary>
    internal JobAdderRelatedNoteRecordType(JobAdderAddin addin) :
      base(addin, ":id/notes", "Notes", RelatedDataKind.OneToMany)
    { }
  }
}
