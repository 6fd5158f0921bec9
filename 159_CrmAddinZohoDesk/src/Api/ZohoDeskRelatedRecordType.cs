using Newtonsoft.Json.Linq;
using CrmAddin.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.CrmAddin.CommonRelatedRecordTypes;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.ZohoDesk.Api
{
  abstract class ZohoDeskRelatedRecordType : CrmRelatedRecordType
  {
    protected ZohoDeskRelatedRecordType(ZohoDeskAddin addin, string id, string name, RelatedDataKind relationKind) : base(addin, id, name, relationKind) { }

    public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
    {
      // Every related type shows an icon looked up by its display name, whatever the JSON holds.
      if (descriptor.WellKnownName == RelatedFieldWellKnownName.TypeIcon) return ZohoDeskAddin.GetImage(Name);
      return base.GetFieldValue(descriptor, json);
    }
  }

  class ZohoDeskTicketType : ZohoDeskRelatedRecordType
  {
    protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
    {
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.PrimaryId, "Id", "webUrl"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.TypeIcon, "Icon", "Icon"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.PrimaryRecordDescription, "Subject", "subject"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.AdditionalInformation, "Due Date", "dueDate")
    };

    public ZohoDeskTicketType(ZohoDeskAddin addin) : base(addin, "tickets", "Ticket", RelatedDataKind.SupportData) { }
  }

  class ZohoDeskProductType : ZohoDeskRelatedRecordType
  {
    /// <summary>
    /// Products have no page to show; the primary id is the raw "id".
    /// </summary>
    public override bool SupportsShow => false;  
    protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
    {
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.PrimaryId, "Id", "id"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.TypeIcon, "Icon", "Icon"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.PrimaryRecordDescription, "Name", "productName"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.SecondaryRecordDescription, "Code", "productCode"),
    };
    public ZohoDeskProductType(ZohoDeskAddin addin) : base(addin, "products", "Product", RelatedDataKind.ContactData) { }
  }

  class ZohoDeskCommentType : ZohoDeskRelatedRecordType
  {
    public override bool SupportsShow => false;
    protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
    {
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.PrimaryId, "Id", "id"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.TypeIcon, "Icon", "Icon"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.PrimaryRecordDescription, "Content", "content"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.AdditionalInformation, "Date/Time", "commentedTime")
    };
    public ZohoDeskCommentType(ZohoDeskAddin addin) : base(addin, "comments", "Comment", RelatedDataKind.SupportData) { }

    public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
    {
      var getFieldResult = base.GetFieldValue(descriptor, json);
      // HTML comments are shown as plain text. The base value is ignored here; if the conversion
      // fails, whatever result holds is returned.
      if (descriptor.Property == @"content" && "html".Equals((string) json["contentType"]))
      {
        HtmlHelper.TryGetTextFromHtml((string) json["content"], out var result);
        return result;
      }

      return getFieldResult;
    }
  }

  class ZohoDeskRelatedContactType : ZohoDeskRelatedRecordType
  {
    protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
    {
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.PrimaryId, "Id", "webUrl"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.TypeIcon, "Icon", "Icon"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.PrimaryRecordDescription, "Name", @"firstName+lastName")
    };

    public ZohoDeskRelatedContactType(ZohoDeskAddin addin) : base(addin, "contacts", "Contact", RelatedDataKind.ContactData) { }

    public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
    {
      // The name is built from first and last name, and a placeholder is used when both are blank.
      if (descriptor.WellKnownName == RelatedFieldWellKnownName.PrimaryRecordDescription)
        return ((string) json["firstName"] + " " + (string) json["lastName"]).Trim().OrDefaultIfNullOrWhiteSpace(@"(unnamed contact)");
      return base.GetFieldValue(descriptor, json);
    }
  }
}
