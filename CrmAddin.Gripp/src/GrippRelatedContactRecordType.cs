/*
 * Describes how contacts are listed and shown as records related to a company. LinkFields makes
 * them listable only for a company. Fields names the JSON properties that are read. GetFieldValue
 * joins the first and last name for the title and hands every other field, including the plain
 * "notes" description, to the shared base handling.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Gripp
{
    /// <summary>
    /// Contacts filter only by company; the contact and employee kinds have no link field.
    /// </summary>
    internal class GrippRelatedContactRecordType : GrippRelatedRecordType
    {
        internal override Dictionary<string, string> LinkFields => new Dictionary<string, string>
        {
            {"company", "company"},
            {"contact", null},
            {"employee", null},
        };

        public GrippRelatedContactRecordType(GrippAddin addin) : base(addin, "contact", "Contact", RelatedDataKind.Child)
        {
        }

        /// <summary>
        /// With no DateTime field in this list, the base SortField falls back to the Id field's
        /// "id", so contacts are ordered by id.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields
        {
            get
            {
                return new[]{
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, nameof(Id), "id"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "Contact"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Name", "firstname"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Notes", "notes"),
                };
            }

        }

        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            // Trim removes the gap when one part is missing: a first name "A" with no last name
            // gives "A".
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Title)
                return $"{json.SelectToken("firstname")} {json.SelectToken("lastname")}".Trim();
            return base.GetFieldValue(descriptor, json);
        }
    }
}
