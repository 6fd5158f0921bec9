/*
 * Describes call activities related to a record and fills in a title for calls whose agenda is
 * empty.
 */
namespace CrmAddin.Bigin.Api
{
  using System;
  using System.Globalization;
  using Newtonsoft.Json.Linq;
  using IXRIRIX.Common.CrmAddin;

  /// <summary>
  /// The Icon entry names an image, which the base GetFieldValue fetches with BiginAddin.GetImage
  /// rather than reading from the JSON. The Other entries carry duration, type, caller, dialled
  /// number and status.
  /// </summary>
  internal class BiginRelatedCallsRecordType : BiginRelatedRecordType
  {
    /// <inheritdoc/>
    protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[]
    {
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Agenda", "Call_Agenda"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "Description"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Start", "Call_Start_Time"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "Call"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Duration", "Call_Duration"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Type", "Call_Type"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Caller", "Caller_ID"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Dialled number", "Dialled_Number"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Status", "Call_Status"),
    };

    /// <summary>
    /// With the module fixed to calls, ids come out as calls:&lt;id&gt; whatever apiName is passed.
    /// </summary>
    internal BiginRelatedCallsRecordType(BiginAddin addin, string apiName, string singularName)
      : base(addin, apiName, singularName, RelatedDataKind.Activity, "calls")
    { }

    /// <inheritdoc/>
    public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
    {
      var val = base.GetFieldValue(descriptor, json);
      // Only the Title field gets a fallback, and only when the agenda is null or whitespace. The
      // fallback is the call type, the words "Call on", then the start time in the current
      // culture's "g" format (short date and short time).
      if (descriptor.WellKnownName == RelatedFieldWellKnownName.Title && (val == null || (val is string str && string.IsNullOrWhiteSpace(str))))
      {
        val = string.Format(CultureInfo.CurrentCulture, "{0} Call on {1:g}", (string) json.SelectToken("Call_Type"), (DateTime) json.SelectToken("Call_Start_Time"));
      }

      return val;
    }
  }
}
