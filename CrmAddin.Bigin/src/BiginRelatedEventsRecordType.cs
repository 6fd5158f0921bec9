/*
 * Describes calendar events related to a record, mapping event JSON properties onto the shared
 * related-record fields.
 */
namespace CrmAddin.Bigin.Api
{
  using IXRIRIX.Common.CrmAddin;

  /// <summary>
  /// Start_DateTime fills the DateTime field; the all-day flag and the end time are carried only as
  /// extra fields.
  /// </summary>
  internal class BiginRelatedEventsRecordType : BiginRelatedRecordType
  {
    /// <inheritdoc/>
    protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[]
    {
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Title", "Event_Title"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "Description"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Start", "Start_DateTime"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "Event"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "All day", "All_day"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "End", "End_DateTime"),
    };

    /// <summary>
    /// The module is fixed to events, so ids read events:&lt;id&gt;.
    /// </summary>
    internal BiginRelatedEventsRecordType(BiginAddin addin, string apiName, string singularName) : base(addin, apiName, singularName, RelatedDataKind.Activity, "events") { }
  }
}
