/*
 * Describes contracts as related records that can be listed for a company, a contact or an
 * employee, the last through "employees". Fields supplies the properties for id, icon, date, title
 * and description. GetFieldValue builds the title from number and subject and strips HTML from the
 * description. Id, icon and date go to the base handling, which makes the id "contract:<id>" and
 * converts a zoned date to UTC.
 */
using CrmAddin.Common;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Gripp
{
    /// <summary>
    /// Contracts show "number subject" and a plain-text description.
    /// </summary>
    internal class GrippRelatedContractRecordType : GrippRelatedRecordType
    {
        internal override Dictionary<string, string> LinkFields => new Dictionary<string, string>
        {
            {"company", "company"},
            {"contact", "contact"},
            {"employee", "employees"},
        };

        public GrippRelatedContractRecordType(GrippAddin addin) : base(addin, "contract", "Contract", RelatedDataKind.Child)
        {
        }

        protected override CrmRelatedRecordFieldDescriptor[] Fields
        {
            get
            {
                // The "date" DateTime entry is also the property the base SortField picks for
                // ordering.
                return new[]{
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, nameof(Id), "id"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "Contract"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "date"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Name", "name"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "description"),
                };
            }
        }

        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            // Reads "number" and "subject" rather than the "name" property declared for Title, so
            // the base Title handling is bypassed. A missing number leaves just the subject after
            // Trim.
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Title)
                return $"{json["number"]} {json["subject"]}".Trim();
            else if (descriptor.WellKnownName == RelatedFieldWellKnownName.Description)
            {
                // The result of the conversion is ignored, so the returned text is whatever the
                // helper leaves in the out value when extraction fails.
                HtmlHelper.TryGetTextFromHtml((string)json.SelectToken(descriptor.Property), out string text);
                return text;
            }
            return base.GetFieldValue(descriptor, json);
        }
    }
}
