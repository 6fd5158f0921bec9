/*
 * Describes Workbooks activities as related records of a parent record. It supplies a fixed field
 * list and filters on the parent's type and id, and it adjusts values on top of
 * WorkbooksRelatedRecordType.GetFieldValue.
 */
using System.Linq;
using CrmAddin.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Workbooks.Api
{
    internal class WorkbooksRelatedActivityType : WorkbooksRelatedRecordType
    {
        public WorkbooksRelatedActivityType(WorkbooksAddin addin) : base(addin, "activity/activities", "Activity", RelatedDataKind.Activity)
        {
        }

        /// <summary>
        /// A new array is built on each access. The Property names also become the request columns
        /// through the base Columns.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields => new[] {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Name", "name"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "description"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Scheduled Start", "scheduled_start_datetime"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Type", "type"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Priority", "activity_priority"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Scheduled Finish", "scheduled_finish_datetime")
        };

        /// <summary>
        /// Both filters are equality matches, so only activities attached to exactly this parent
        /// class and record id are returned.
        /// </summary>
        internal override SearchFilter[] GetFilters(string className, string recordId)
        {
            return new[]
            {
                new SearchFilter { Field = "parent_record_type", Criteria = className, FilterType = "eq" },
                new SearchFilter { Field = "parent_record_id", Criteria = recordId, FilterType = "eq" }
            };
        }

        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, Newtonsoft.Json.Linq.JObject json)
        {
            // The base call already formats Id, parses DateTime, resolves Icon from "type" and
            // converts HTML descriptions to text. The branches below then adjust Icon and
            // Description.
            object result = base.GetFieldValue(descriptor, json);
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon) // The image is returned as a textual representation of the enumeration, which needs to be converted to an image key
            {
                // When activity_type is empty, the icon the base resolved from "type" is kept.
                // Otherwise spaces and hyphens are removed, e.g. "Phone Call" becomes "PhoneCall",
                // and that image replaces it.
                string typeEnumValue = (string)json["activity_type"];
                if (!string.IsNullOrEmpty(typeEnumValue))
                    result = WorkbooksAddin.GetImage(typeEnumValue.Replace(" ", "").Replace("-", ""));
            }
            else if (descriptor.WellKnownName == RelatedFieldWellKnownName.Description) // Remove the description if it's the same as the name field
            {
                // The title value also comes from the base, which returns it unconverted. Equals
                // handles either side being null, so an empty name does not throw.
                var nameField = Fields.FirstOrDefault(f => f.WellKnownName == RelatedFieldWellKnownName.Title);
                if (Equals(base.GetFieldValue(nameField, json), result))
                    result = null;
            }
            return result;
        }
    }
}
