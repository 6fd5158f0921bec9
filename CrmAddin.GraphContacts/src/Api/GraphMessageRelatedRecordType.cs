/*
 * Describes mail messages as related activity records. The Fields table maps displayed fields to
 * message JSON properties, and GetFieldValue supplies the icon and a composite id, passing every
 * other field to the base class. SearchAsync pages through the messages found between the search
 * dates and keeps those that name one of the given addresses as a recipient, sender or author.
 * Matching happens here, on each message's JSON, and ignores case.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;


namespace CrmAddin.GraphContacts.Api
{
    public class GraphMessageRelatedRecordType : GraphRelatedActivityRecordType
    {
        /// <summary>
        /// Includes ccRecipients, bccRecipients and sender, which no field displays but SearchAsync
        /// matches on.
        /// </summary>
        internal const string SelectList = "bodyPreview,id,subject,receivedDateTime,flag,from,toRecipients,importance,isRead,webLink,ccRecipients,bccRecipients,sender";

        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Preview", "bodyPreview"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "subject"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Received", "receivedDateTime"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Flag", "flag"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "From", "from"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "To", "toRecipients"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Importance", "importance"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Read", "isRead"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Link", "webLink"),
        };

        public GraphMessageRelatedRecordType(GraphContactsAddin addin, string id, string name) : base(addin, id, name) { }

        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
            {
                return GraphContactsAddin.GetImage("Message");
            }
            else if (descriptor.WellKnownName == RelatedFieldWellKnownName.Id)
            {
                // Uses the same 'id|webLink' form as the event type's Id.
                return $"{json["id"]}|{json["webLink"]}";
            }
            else
            {
                // Received, From, To and the other fields are left to the base class.
                return base.GetFieldValue(descriptor, json);
            }
        }
        
        internal override async Task SearchAsync(ConcurrentBag<RelatedDataRecord> results, RelatedSearchParameters search, string[] emailAddresses)
        {
            int got = 0;
            // Gathers up to Offset + Count matches (Offset 0 and Count 25 gives 25); the first
            // Offset matches are not skipped here.
            int max = search.Offset + search.Count;
            GraphListResponse<JObject> messages = await Client.SearchMessagesAsync(Id, search.StartDate, search.EndDate).ConfigureAwait(false);

            while (got < max)
            {
                foreach (JObject msg in messages.Value)
                {
                    // A message matches when any to, bcc or cc address, or the from or sender
                    // address, equals a given address, ignoring case. A missing from or sender
                    // gives a null token, which is dropped before the string cast.
                    if (msg.SelectTokens("toRecipients[*].emailAddress.address")
                        .Concat(msg.SelectTokens("bccRecipients[*].emailAddress.address"))
                        .Concat(msg.SelectTokens("ccRecipients[*].emailAddress.address"))
                        .Concat(new[] {
                            msg.SelectToken("from.emailAddress.address"),
                            msg.SelectToken("sender.emailAddress.address")
                        })
                        .Where(em => em != null)
                        .Select(em => (string)em)
                        .Any(t => emailAddresses.Contains(t, StringComparer.OrdinalIgnoreCase)))
                    {
                        results.Add(GetRelatedDataRecordFromJson(msg));
                        // Stops reading this page once enough matches are gathered.
                        if (++got >= max) break;
                    }
                }

                // Ends when Graph returns no further page link.
                if (string.IsNullOrEmpty(messages.NextLink)) break;

                // Fetches the following page, which is then filtered the same way.
                messages = await Client.GetNextAsync(messages.NextLink).ConfigureAwait(false);
            }
        }
    }
}
