/*
 * Describes a user's community posts as a read-only related activity type, fetched from a per-user
 * posts path. Field values come from the base mapping and are then adjusted: "Other" fields are
 * treated as HTML and reduced to plain text, and the Id is combined with the post's html_url.
 */
using System.Net.Http;

using CrmAddin.Common;

using Newtonsoft.Json.Linq;

using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Zendesk
{
    internal class ZendeskPostRecordType : ZendeskRelatedRecordType
    {
        /// <summary>
        /// This property has no initializer, so it is false and editing is not offered.
        /// </summary>
        public override bool SupportsEdit { get; }
        public override bool SupportsShow { get; } = true;

        /// <summary>
        /// The Icon field reads the post's "closed" value. Both "details" and "html_url" are mapped
        /// as Other fields, so both go through the HTML-to-text step below.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Title", "title"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Details", "details"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Created At", "created_at"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "closed"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "HTML URL", "html_url"),
        };

        public ZendeskPostRecordType(ZendeskAddin addin) : base(addin, "community/users/:user_id/posts.json", "Post", RelatedDataKind.Activity) { }

        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            object result = base.GetFieldValue(descriptor, json);

            switch (descriptor.WellKnownName)
            {
                case RelatedFieldWellKnownName.Other:
                    {
                        if (result is string value)
                        {
                            if (!string.IsNullOrEmpty(value))
                            {
                                // Only the text output of the conversion is used; its boolean
                                // result is not checked.
                                HtmlHelper.TryGetTextFromHtml(value, out string text);
                                return text;
                            }
                        }

                        // Values that are not strings, or are empty strings, fall through and are
                        // returned unchanged.
                        break;
                    }

                case RelatedFieldWellKnownName.Id:
                    {
                        // For example, id 42 with an html_url of "u" gives "42:u". If html_url is
                        // missing, nothing follows the colon.
                        return $"{result}:{(string)json["html_url"]}";
                    }
            }

            return result;
        }
    }
}
