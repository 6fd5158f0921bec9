/*
 * Turns Zoho Desk related records (tickets, products, comments and contacts) into display values.
 * Each type lists field descriptors that pair a well-known role with a JSON property, and
 * GetFieldValue reads a record's JSON for each descriptor. The abstract base answers every Icon
 * request itself and passes all other fields to CrmRelatedRecordType. Subclasses override
 * GetFieldValue only where a value must be rebuilt rather than read, such as plain text from HTML
 * comment content or a contact's combined name.
 */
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

    /// <summary>
    /// Icon is checked before the base lookup, so a JSON record never needs an Icon property for
    /// the icon to appear.
    /// </summary>
    public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
    {
      // Every related type shows an icon looked up by its display name, whatever the JSON holds.
      if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon) return ZohoDeskAddin.GetImage(Name);
      return base.GetFieldValue(descriptor, json);
    }
  }

  class ZohoDeskTicketType : ZohoDeskRelatedRecordType
  {
    /// <summary>
    /// Tickets take their Id from "webUrl", as related contacts do; products and comments use the
    /// raw "id".
    /// </summary>
    protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
    {
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "webUrl"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "Icon"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "subject"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Due Date", "dueDate")
    };

    /// <summary>
    /// Tickets are registered as activities, with their due date as the date/time column.
    /// </summary>
    public ZohoDeskTicketType(ZohoDeskAddin addin) : base(addin, "tickets", "Ticket", RelatedDataKind.Activity) { }
  }

  class ZohoDeskProductType : ZohoDeskRelatedRecordType
  {
    /// <summary>
    /// Products have no page to show; the primary id is the raw "id".
    /// </summary>
    public override bool SupportsShow => false;  
    protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
    {
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "Icon"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Name", "productName"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Code", "productCode"),
    };
    public ZohoDeskProductType(ZohoDeskAddin addin) : base(addin, "products", "Product", RelatedDataKind.Child) { }
  }

  class ZohoDeskCommentType : ZohoDeskRelatedRecordType
  {
    /// <summary>
    /// As with products, comments have no page to show.
    /// </summary>
    public override bool SupportsShow => false;
    protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
    {
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "Icon"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Content", "content"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date/Time", "commentedTime")
    };
    public ZohoDeskCommentType(ZohoDeskAddin addin) : base(addin, "comments", "Comment", RelatedDataKind.Activity) { }

    public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
    {
      // The base value is computed for every descriptor, including the HTML content case where it
      // is then discarded.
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
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "webUrl"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "Icon"),
      new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Name", @"firstName+lastName")
    };

    public ZohoDeskRelatedContactType(ZohoDeskAddin addin) : base(addin, "contacts", "Contact", RelatedDataKind.Child) { }

    /// <summary>
    /// For example, firstName "Ann" and a null lastName give "Ann " trimmed to "Ann"; both null
    /// give " ", which trims to empty and becomes the placeholder.
    /// </summary>
    public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
    {
      // The name is built from first and last name, and a placeholder is used when both are blank.
      if (descriptor.WellKnownName == RelatedFieldWellKnownName.Title)
        return ((string) json["firstName"] + " " + (string) json["lastName"]).Trim().OrDefaultIfNullOrWhiteSpace(@"(unnamed contact)");
      // Id and Icon fall through here, and the base handles Icon.
      return base.GetFieldValue(descriptor, json);
    }
  }
}
