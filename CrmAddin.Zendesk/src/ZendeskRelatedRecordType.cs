/*
 * Describes the Zendesk record kinds shown as related data for a user: tickets, organizations and
 * help-center articles. Each type sets a request path containing a :user_id placeholder, a display
 * name and the JSON fields to read, and maps each field to a well-known role such as Id,
 * Description or Icon. The base class derives the JSON array property from the path and replaces
 * any Icon value with a bundled image. Tickets change both the property and the image. Articles
 * combine their id with their URL and turn HTML text into plain text.
 */
using System;

using CrmAddin.Common;

using Newtonsoft.Json.Linq;

using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Zendesk

{
    abstract class ZendeskRelatedRecordType : CrmRelatedRecordType
    {

        public override Boolean SupportsEdit  => true;
        /// <summary>
        /// Has no initializer, so it is false unless a subclass overrides it, as articles do.
        /// </summary>
        public override Boolean SupportsShow  { get; }

        internal virtual String ResponseProperty
        {
            get
            {
                // JSON records are returned as an array in a property name with the same name as the request's
                // property.
                // The request's final property is the name of the returned record's type,
                // but with the "/:user_id/" segment removed. E.g. "users/:user_id/organizations.json"
                // returns the properties of "organizations".
                var pos    = Id.LastIndexOf('/') + 1;
                // Id must have a '.' after its last '/', or the length is negative and Substring
                // throws. For example, "help_center/users/:user_id/articles.json" starts after the
                // last '/' and yields "articles".
                var length = Id.LastIndexOf('.') - pos;

                return Id.Substring(pos, length);
            }
        }

        protected ZendeskRelatedRecordType(ICrmAddin addin, String id, String name, RelatedDataKind relationKind)
            : base(addin, id, name, relationKind)
        {
        }

        public override Object? GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
            {
                // Icon fields ignore the JSON value and use the image named after the record
                // type's display name, such as "Organization" or "Article".
                return ZendeskAddin.GetImage(Name);
            }

            return base.GetFieldValue(descriptor, json);
        }
    }

    class ZendeskTicketRecordType : ZendeskRelatedRecordType
    {
        /// <summary>
        /// Fixed, because the path ends in the ticket kind; a path ending in "tickets/open.json"
        /// would otherwise give "open".
        /// </summary>
        internal override String ResponseProperty => "tickets";

        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id,          "Id",          "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Subject",     "subject"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other,     "Description", "description"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime,   "Updated At",  "updated_at"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon,        "Type",        "type"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other,     "Status",      "status"),
        };

        /// <summary>
        /// ticketType is lower-cased in the path but kept as given in the display name, so "Open"
        /// gives "users/:user_id/tickets/open.json" and "Open Ticket".
        /// </summary>
        public ZendeskTicketRecordType(ZendeskAddin addin, String ticketType)
            : base(addin, $"users/:user_id/tickets/{ticketType.ToLower()}.json", $"{ticketType} Ticket", RelatedDataKind.Activity)
        {
        }

        public override object? GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
            {
                // Every ticket kind shares one image, rather than looking one up by a display name
                // such as "Open Ticket".
                return ZendeskAddin.GetImage("Ticket");
            }
            return base.GetFieldValue(descriptor, json);
        }
    }

    class ZendeskOrgRecordType : ZendeskRelatedRecordType
    {
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id,          "Id",      "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Name",    "name"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other,     "Details", "details"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon,        "Icon",    "name"),
        };

        /// <summary>
        /// The path has no '/' after :user_id, so the derived response property is "organizations".
        /// </summary>
        public ZendeskOrgRecordType(ZendeskAddin addin)
            : base(addin, "users/:user_id/organizations.json", "Organization", RelatedDataKind.Child)
        {
        }
    }

    class ZendeskArticleRecordType : ZendeskRelatedRecordType
    {
        /// <summary>
        /// Articles are the only type here that enables Show.
        /// </summary>
        public override Boolean SupportsShow { get; } = true;

        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id,          "Id",         "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Title",      "title"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other,     "Body",       "body"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime,   "Created At", "created_at"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon,        "Icon",       "draft"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other,     "HTML URL",   "html_url"),
        };

        public ZendeskArticleRecordType(ZendeskAddin addin)
            : base(addin, "help_center/users/:user_id/articles.json", "Article", RelatedDataKind.Child)
        {
        }

        public override Object? GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            // The base value is read first; for Icon it is already the Article image, which the
            // default branch returns.
            var _ = base.GetFieldValue(descriptor, json);

            switch (descriptor.WellKnownName)
            {
                case RelatedFieldWellKnownName.Id:
                    // The id is joined with the article's html_url as "id:url", so the URL travels
                    // with the id.
                    return $"{_}:{(string)json["html_url"]!}";
                // Non-empty string values in the Other role, which covers Body and HTML URL, go
                // through HtmlHelper to get plain text. Its success flag is ignored, and the out
                // value is returned either way.
                case RelatedFieldWellKnownName.Other
                    when _ is String s && !String.IsNullOrEmpty(s):
                    HtmlHelper.TryGetTextFromHtml(s, out var value);
                    return value;
                default:
                    return _;
            }
        }
    }
}
