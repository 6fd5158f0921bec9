/*
 * Describes Freshdesk tickets as child related records and maps each ticket field to a label and a
 * JSON key. The base class reads values from a ticket's JSON using the descriptors in Fields.
 * GetFieldValue handles two of them differently: the icon is a fixed image instead of JSON data,
 * and the id gets a tickets/ prefix. All other fields come from the base lookup unchanged.
 */
using System;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Freshdesk
{
    internal class TicketRecordType : CrmRelatedRecordType
    {
        public TicketRecordType(FreshdeskAddin addin) : base(addin, "Tickets", "Ticket", RelatedDataKind.Child)
        {
        }

        /// <summary>
        /// Each descriptor pairs a well-known role with a display label and a JSON key; the Icon
        /// key is empty because GetFieldValue returns an image for it instead of reading JSON.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = {
                                                                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
                                                                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "subject"),
                                                                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", ""),
                                                                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "description_text"),
                                                                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Created At", "created_at"),
                                                                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Type", "type"),
                                                                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Priority", "priority"),
                                                                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Status", "status"),
                                                                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Source", "source"),
                                                                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Due By", "due_by"),
                                                                                   new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Updated At", "updated_at"),
                                                                               };

        public override Object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
            {
                return FreshdeskAddin.GetImage("Ticket");
            }

            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Id)
            {
                // Prefixes the raw id, so 42 becomes tickets/42, in the same path-like form the
                // cursor uses for contacts/{id}.
                return $"tickets/{base.GetFieldValue(descriptor, json)}";
            }

            return base.GetFieldValue(descriptor, json);
        }
    }
}
