/*
 * Maps TOPdesk incidents, as child related records, onto related-record fields. Each field pairs a
 * well-known role and a display label with a JSON path into the incident. GetFieldValue resolves
 * each field: the icon comes from the add-in's images rather than the JSON, and the id gets a
 * prefix that names this related type. Any other field whose lookup throws shows as empty instead
 * of failing the whole record.
 */
using System;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Topdesk.Api
{
    internal class IncidentRelatedDataRecordType : CrmRelatedRecordType
    {
        /// <summary>
        /// The third argument is the JSON path, dotted for nested objects such as
        /// "operatorGroup.name". The icon's path is empty because GetFieldValue never reads JSON
        /// for it.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
            {
                new(RelatedFieldWellKnownName.Id, "Id", "id"),
                new(RelatedFieldWellKnownName.Title, "Subject", "request"),
                new(RelatedFieldWellKnownName.Icon, "Icon", ""),
                new(RelatedFieldWellKnownName.Description, "Description", "briefDescription"),
                new(RelatedFieldWellKnownName.DateTime, "Created At", "creationDate"),
                new(RelatedFieldWellKnownName.DateTime, "Call Date", "callDate"),
                new(RelatedFieldWellKnownName.Other, "Updated At", "modificationDate"),
                new(RelatedFieldWellKnownName.Other, "Closed At", "closedDate"),
                new(RelatedFieldWellKnownName.Other, "Completed At", "completedDate"),
                new(RelatedFieldWellKnownName.Other, "Target Date", "targetDate"),

                // dynamic fields
                new(RelatedFieldWellKnownName.Other, "Status", "status"),
                new(RelatedFieldWellKnownName.Other, "Processing Status", "processingStatus.name"),
                new(RelatedFieldWellKnownName.Other, "Escalation Status", "escalationStatus"),
                new(RelatedFieldWellKnownName.Other, "Supplier", "supplier.name"),
                new(RelatedFieldWellKnownName.Other, "Operator Group", "operatorGroup.name"),
                new(RelatedFieldWellKnownName.Other, "Operator", "operator.name"),
                new(RelatedFieldWellKnownName.Other, "Category", "category.name"),
                new(RelatedFieldWellKnownName.Other, "subcategory", "subcategory.name"),
                new(RelatedFieldWellKnownName.Other, "callType", "callType.name"),
                new(RelatedFieldWellKnownName.Other, "entryType", "entryType.name"),
                new(RelatedFieldWellKnownName.Other, "object", "object.name"),
            };

        public IncidentRelatedDataRecordType(TopdeskAddin addin)
            : base(addin, "IncidentRelated", "Incident", RelatedDataKind.Child)
        {
        }

        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
            {
                return TopdeskAddin.GetImage("Ticket");
            }
            else if (descriptor.WellKnownName == RelatedFieldWellKnownName.Id)
            {
                // For an incident id "abc" this yields "IncidentRelated/abc". A null id still
                // gives the bare prefix, since concatenating null adds nothing.
                return "IncidentRelated/" + (base.GetFieldValue(descriptor, json))?.ToString();
            }

            // Exceptions from the base lookup become null here, while the icon and id branches
            // above let theirs pass through.
            try
            {
                return base.GetFieldValue(descriptor, json);
            }
            catch
            {
                return null;
            }
        }
    }
}
