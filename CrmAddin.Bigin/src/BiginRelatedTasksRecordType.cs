/*
 * Describes tasks related to a record, mapping subject, due date and other task properties onto
 * the shared related-record fields.
 */
namespace CrmAddin.Bigin.Api
{
  using IXRIRIX.Common.CrmAddin;

  /// <summary>
  /// Due_Date fills the DateTime field; priority, status and closed time are carried as extra
  /// fields.
  /// </summary>
  internal class BiginRelatedTasksRecordType : BiginRelatedRecordType
  {
    /// <inheritdoc/>
    protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[]
    {
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "Subject"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "Description"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Due", "Due_Date"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "Task"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Priority", "Priority"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Status", "Status"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Closed", "Closed_Time"),
    };

    /// <summary>
    /// The module is fixed to tasks, so ids read tasks:&lt;id&gt; whatever apiName is given.
    /// </summary>
    internal BiginRelatedTasksRecordType(BiginAddin addin, string apiName, string singularName)
      : base(addin, apiName, singularName, RelatedDataKind.Activity, "tasks")
    { }
  }
}
