/*
 * Shared base for Workbooks related record types. Subclasses supply the fields and the parent
 * filters. This class derives the request columns from those fields and converts dates, ids, icons
 * and HTML descriptions read from the returned JSON.
 */
using System;
using System.Linq;
using CrmAddin.Common;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Workbooks.Api
{
    internal abstract class WorkbooksRelatedRecordType : CrmRelatedRecordType
    {
        /// <summary>
        /// object_url is always requested because the Id value built in GetFieldValue embeds it.
        /// </summary>
        private static readonly string[] ObjectUrl = {"object_url"};

        internal abstract SearchFilter[] GetFilters(string className, string recordId);

        protected WorkbooksRelatedRecordType(WorkbooksAddin addin, string id, string name, RelatedDataKind relationKind = RelatedDataKind.Child) :
            base(addin, id, name, relationKind)
        {
        }

        internal string[] Columns =>
            Fields.Select(f => f.Property).Concat(ObjectUrl).ToArray();

        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.DateTime)
            {
                // Dates are read by JSON path and parsed with the Workbooks converter; an empty or
                // missing value returns default(DateTime) rather than null.
                var dateString = (string)json.SelectToken(descriptor.Property);
                if (!string.IsNullOrEmpty(dateString))
                    return WorkbooksDateTimeStringConverter.Deserialize(dateString);
                return new DateTime();
            }

            // Descriptions are replaced with their text only when TryGetTextFromHtml succeeds;
            // otherwise the raw value is returned.
            var result = base.GetFieldValue(descriptor, json);
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Id) // The Id is combined with the object_url, which is needed for a subsequent show call
                result = string.Format("{0}|{1}|{2}", Id, result, json["object_url"]);
            else if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon) // The image is returned as a key to a 16x16 icon, which needs to be found in the connector, and returned
            {
                // Keeps the text after the last "::", e.g. "A::B::Call" looks up the image "Call".
                // Non-string values pass through unchanged.
                if (result is string s)
                    result = WorkbooksAddin.GetImage(s.Substring(s.LastIndexOf("::") + 2));
            }
            else if (descriptor.WellKnownName == RelatedFieldWellKnownName.Description && HtmlHelper.TryGetTextFromHtml(result as string, out var text))
                result = text;
            return result;
        }
    }
}
