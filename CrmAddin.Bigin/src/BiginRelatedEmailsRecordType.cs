/*
 * Describes emails related to a record, which cannot be shown, and builds each email's description
 * from its sender and recipients.
 */
namespace CrmAddin.Bigin.Api
{
  using System;
  using Newtonsoft.Json.Linq;
  using IXRIRIX.Common.CrmAddin;

  internal class BiginRelatedEmailsRecordType : BiginRelatedRecordType
  {
    public override bool SupportsShow => false;

    /// <inheritdoc/>
    protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[]
    {
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "message_id"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "subject"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "Placeholder"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Sent", "time"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "Email")
    };

    /// <summary>
    /// No module is passed, so ids come out as emails:&lt;message_id&gt;.
    /// </summary>
    internal BiginRelatedEmailsRecordType(BiginAddin addin) : base(addin, "Emails", "Email", RelatedDataKind.Activity) { }

    /// <inheritdoc/>
    public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
    {
      // The Placeholder property is never read here. The description puts from.email on one line
      // and every to[*].email on the next, with the recipients joined by a semicolon and a space.
      if (descriptor.WellKnownName == RelatedFieldWellKnownName.Description)
      {
        var from = (string) json.SelectToken("from.email");
        var to = string.Join("; ", json.SelectTokens("to[*].email"));

        return $"From: {from}{Environment.NewLine}To: {to}";
      }

      return base.GetFieldValue(descriptor, json);
    }
  }
}
