/*
 * Describes Gripp projects as child related records that take their date from startdate, which
 * also makes startdate the sort field. The title is built from the project number, name and client
 * reference instead of the plain name.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Gripp
{
    internal class GrippRelatedProjectRecordType : GrippRelatedRecordType
    {
        /// <summary>
        /// Like offers, projects link employee through the plural employees field.
        /// </summary>
        internal override Dictionary<string, string> LinkFields => new Dictionary<string, string>
        {
            {"company", "company"},
            {"contact", "contact"},
            {"employee", "employees"},
        };

        public GrippRelatedProjectRecordType(GrippAddin addin) : base(addin, "project", "Project", RelatedDataKind.Child)
        {
        }

        protected override CrmRelatedRecordFieldDescriptor[] Fields
        {
            get
            {
                return new[]{
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, nameof(Id), "id"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "Order"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Start", "startdate"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Name", "name"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "description"),
                };
            }
        }

        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Title)
            {
                // For example, number 12, name Website and client reference PO-7 give 12 Website
                // (PO-7); if the number is missing, Trim leaves just Website.
                var name = $"{json["number"]} {json["name"]}".Trim();
                var clientReference = (string) json["clientreference"];
                if (!string.IsNullOrWhiteSpace(clientReference))
                    name += $" ({clientReference})";
                // The result is returned directly, so the base (no name) fallback never applies,
                // and a project with no number, name or reference gets an empty title.
                return name;
            }
            return base.GetFieldValue(descriptor, json);
        }
    }
}
