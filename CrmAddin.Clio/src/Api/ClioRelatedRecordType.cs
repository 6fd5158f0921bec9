/*
 * Describes each kind of Clio record that can be listed as related to a contact: matters,
 * communications, notes, conversations, documents and bills. Each subclass supplies an endpoint
 * id, a field list, the filter field and a sort order. The base class turns these into a list
 * request URL, fetches JSON objects through the shared ApiClient and maps each one into a
 * RelatedDataRecord. GetPopUrl builds the web link that opens a record for viewing or editing, and
 * returns null where the type does not allow it. GetFieldValue lets subclasses reshape single
 * column values such as the icon or the title.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using static System.Linq.Enumerable;

namespace CrmAddin.Clio.Api
{
    /// <summary>
    /// Base for the related-record kinds; every subclass here passes Activity as the relation kind,
    /// so its default sort comes from the DateTime column.
    /// </summary>
    abstract class ClioRelatedRecordType : CrmRelatedRecordType
    {
        /// <summary>
        /// Get-only with no initializer, so false unless a subclass overrides it; GetPopUrl reads
        /// both flags to decide whether a link is offered.
        /// </summary>
        public override bool SupportsShow { get; }
        public override bool SupportsEdit { get; }
        /// <summary>
        /// Recomputed on each read from Fields: activity kinds sort by the first DateTime column,
        /// newest first, and other kinds by the first Title column, ascending. For matters this
        /// gives "open_date(desc)", and for documents "received_at(desc)".
        /// </summary>
        internal virtual string OrderField => RelatedDataKind.Activity != RelationKind
            ? Fields.FirstOrDefault(f => RelatedFieldWellKnownName.Title == f.WellKnownName)?.Property + "(asc)"
            : Fields.FirstOrDefault(f => RelatedFieldWellKnownName.DateTime == f.WellKnownName)?.Property + "(desc)";
        /// <summary>
        /// Query parameter that ties the list to the contact; matters, notes, documents and bills
        /// filter by client_id instead.
        /// </summary>
        internal virtual string RelatedField { get; } = "contact_id";

        internal ClioRelatedRecordType(ClioAddin addin, string id, string name, RelatedDataKind relationKind)
            : base(addin, id, name, relationKind)
        {
            _client = addin.Client;
            // The trailing slash is removed so the "/nc/#/" join in GetPopUrl does not produce a
            // double slash.
            _popBase = addin.Settings.Url.StripSuffix("/", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Builds a relative list request. For matters with limit 10, the query holds client_id,
        /// order=open_date(desc), limit=10 and
        /// fields=id,open_date,description,display_number,close_date,pending_date,status, and the
        /// result is "matters.json?" plus that query. The result always contains "?", so subclasses
        /// may append further parameters with "&amp;".
        /// </summary>
        protected virtual string GetRelatedUrl(string relatedId, int limit)
        {
            var qb = HttpUtility.ParseQueryString("");
            qb[RelatedField] = relatedId;
            if (!string.IsNullOrEmpty(OrderField))
                qb["order"] = OrderField;
            qb["limit"] = limit.ToString(CultureInfo.InvariantCulture);
            // Columns with an empty property, such as the icon, are left out of the fields list
            // because their values are produced locally.
            qb["fields"] = string.Join(",", Fields.Select(f => f.Property).Where(p => !string.IsNullOrEmpty(p)));
            return Id + ".json?" + qb.XamarinSafeQueryToString();
        }
        internal async Task<IEnumerable<RelatedDataRecord>> GetRelatedRecordsAsync(string relatedId, int limit)
        {
            var url = GetRelatedUrl(relatedId, limit);
            // The Select is lazy, so each JSON object is mapped only when the returned sequence is
            // enumerated; ConfigureAwait(false) avoids resuming on the caller's context.
            return (await _client.ListAsJObjectsAsync(url).ConfigureAwait(false)).Data.Select(j => GetRelatedDataRecordFromJson(j));
        }
        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            // The icon is not read from JSON; every record of a type shares the image looked up by
            // the type's display name, e.g. "Matter".
            switch (descriptor.WellKnownName)
            {
                case RelatedFieldWellKnownName.Icon:
                    return ClioAddin.GetImage(Name);
                default:
                    return base.GetFieldValue(descriptor, json);
            }
        }

        /// <summary>
        /// Returns null when the requested mode is not allowed: viewing needs SupportsShow and
        /// editing needs SupportsEdit. For matters, record 42 in edit mode gives the base URL plus
        /// "/nc/#/matters/42/edit". Communications, notes and documents leave both flags false, so
        /// they get no link here.
        /// </summary>
        internal virtual string GetPopUrl(string recordId, bool editMode)
        {
            if (!SupportsShow && !editMode)
                return null;
            if (!SupportsEdit & editMode)
                return null;
            return _popBase + "/nc/#/" + Id + "/" + recordId + (editMode ? "/edit" : "");
        }

        /// <summary>
        /// Shared by all subclasses: _client issues the list requests and _popBase prefixes every
        /// pop link.
        /// </summary>
        protected readonly ApiClient _client;
        protected readonly string _popBase;
    }

    /// <summary>
    /// Matters offer both show and edit links and sort by open date, newest first, through the
    /// default OrderField.
    /// </summary>
    class ClioRelatedMattersRecordType : ClioRelatedRecordType
    {
        public override bool SupportsShow { get; } = true;
        public override bool SupportsEdit { get; } = true;

        internal override string RelatedField { get; } = "client_id";
        /// <summary>
        /// Order matters here: the first DateTime entry drives sorting, and the Icon entry's empty
        /// property keeps it out of the request.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "", ""),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Open Date", "open_date"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "description"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Display Number", "display_number"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Close Date", "close_date"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Pending Date", "pending_date"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Status", "status"),
        };

        internal ClioRelatedMattersRecordType(ClioAddin addin) : base(addin, "matters", "Matter", RelatedDataKind.Activity)
        {
        }
    }
    /// <summary>
    /// Communications keep the default contact_id filter and get no pop link, since both support
    /// flags stay false.
    /// </summary>
    class ClioRelatedCommsRecordType : ClioRelatedRecordType
    {
        internal override string OrderField => "received_at(desc)";
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "", ""),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Received At", "received_at"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Body", "body"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "subject"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Type", "type"),
        };

        internal ClioRelatedCommsRecordType(ClioAddin addin) : base(addin, "communications", "Communication", RelatedDataKind.Activity)
        {
        }
    }
    class ClioRelatedNotesRecordType : ClioRelatedRecordType
    {
        internal override string RelatedField { get; } = "client_id";
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "", ""),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Created At", "created_at"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Detail", "detail"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "subject"),
        };

        internal ClioRelatedNotesRecordType(ClioAddin addin) : base(addin, "notes", "Note", RelatedDataKind.Activity)
        {
        }

        /// <summary>
        /// Adds a type filter after the base query; the base URL always contains "?", so "&amp;" is
        /// a valid separator.
        /// </summary>
        protected override string GetRelatedUrl(string relatedId, int limit)
        {
            return base.GetRelatedUrl(relatedId, limit) + "&type=Contact";
        }
    }
    /// <summary>
    /// Conversations can be shown but not edited, and they sort by last message id rather than by a
    /// date.
    /// </summary>
    class ClioRelatedConversationsRecordType : ClioRelatedRecordType
    {
        internal override string OrderField => "last_message_id(desc)";
        public override bool SupportsShow { get; } = true;
        /// <summary>
        /// The Description property uses nested selection so that the request returns only the body
        /// of the last message.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "", ""),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Updated At", "updated_at"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Last Message", "last_message{body}"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "subject"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Archived", "archived"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Read", "read"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Message Count", "message_count"),
        };

        internal ClioRelatedConversationsRecordType(ClioAddin addin) : base(addin, "conversations", "Conversation", RelatedDataKind.Activity)
        {
        }

        /// <summary>
        /// Opens the conversations view with the record as a thread_id query value instead of an id
        /// path; edit mode always gives null, whatever SupportsEdit says.
        /// </summary>
        internal override string GetPopUrl(string recordId, bool editMode)
        {
            return editMode ? null : _popBase + "/nc/#/conversations?thread_id=" + recordId;
        }
        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            switch (descriptor.WellKnownName)
            {
                    case RelatedFieldWellKnownName.Description: return json.SelectToken("last_message.body"); // The paginated request returns last_message as an object, so its body is read here
                    default: return base.GetFieldValue(descriptor, json);
            }
        }
    }
    /// <summary>
    /// Documents sort by received_at, newest first, through the default rule, and get no pop link.
    /// </summary>
    class ClioRelatedDocsRecordType : ClioRelatedRecordType
    {
        internal override string RelatedField { get; } = "client_id";
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "", ""),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Received At", "received_at"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Name", "name"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Filename", "filename"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Content Type", "content_type"),
        };

        internal ClioRelatedDocsRecordType(ClioAddin addin) : base(addin, "documents", "Document", RelatedDataKind.Activity)
        {
        }
    }
    class ClioRelatedBillsRecordType : ClioRelatedRecordType
    {
        public override bool SupportsShow { get; } = true;
        public override bool SupportsEdit { get; } = true;
       /// <summary>
       /// Bills list the highest number first.
       /// </summary>
       internal override string OrderField => "number(desc)";
        internal override string RelatedField { get; } = "client_id";
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "", ""),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Last Sent At", "last_sent_at"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Memo", "memo"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Number", "number"),
        };

        internal ClioRelatedBillsRecordType(ClioAddin addin) : base(addin, "bills", "Bill", RelatedDataKind.Activity)
        {
        }
        /// <summary>
        /// Prefixes every Title value, so both the id and number columns read like "Invoice #1001".
        /// A null value yields just "Invoice #", because null concatenates as an empty string.
        /// </summary>
        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            var ret = base.GetFieldValue(descriptor, json);
            switch (descriptor.WellKnownName)
            {
                case RelatedFieldWellKnownName.Title: return "Invoice #" + ret;
                default: return ret;
            }
        }
    }
}
