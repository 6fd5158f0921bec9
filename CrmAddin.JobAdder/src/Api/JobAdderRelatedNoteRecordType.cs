/*
 * Lists a person's JobAdder notes as activity-kind related records, titled by the partial note
 * text with reference and type as descriptions.
 */
using IXRIRIX.Common.CrmAddin;


namespace CrmAddin.JobAdder.Api
{
  class JobAdderRelatedNoteRecordType : JobAdderRelatedDataType
  {
    /// <summary>
    /// Like activities, notes can't be opened with Show.
    /// </summary>
    public override bool SupportsShow => false;

    protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = {
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id,    "Id",         "noteId"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder","Placeholder"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Notes",      "textPartial"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description,            "Reference",  "reference"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description,            "Type",       "type"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime,           "Created At", "createdAt")
    };


    /// <summary>
    /// Name Notes is the id prefix, as in "Notes/3", and also the image name.
    /// </summary>
    internal JobAdderRelatedNoteRecordType(JobAdderAddin addin) :
      base(addin, ":id/notes", "Notes", RelatedDataKind.Activity)
    { }
  }
}
