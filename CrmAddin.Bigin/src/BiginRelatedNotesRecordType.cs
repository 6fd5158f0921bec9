/*
 * Describes notes related to a record, mapping the note title, content and modification time onto
 * the shared fields.
 */
namespace CrmAddin.Bigin.Api
{
  using IXRIRIX.Common.CrmAddin;

  internal class BiginRelatedNotesRecordType : BiginRelatedRecordType
  {
    public override bool SupportsShow => false;

    /// <inheritdoc/>
    protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[]
    {
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Title", "Note_Title"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Content", "Note_Content"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Modified", "Modified_Time"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "Note")
    };

    /// <summary>
    /// No module is passed, so it defaults to the lowercased api name and ids read
    /// notes:&lt;id&gt;.
    /// </summary>
    internal BiginRelatedNotesRecordType(BiginAddin addin) : base(addin, "Notes", "Note", RelatedDataKind.Activity) { }
  }
}
