/*
 * Describes calendar events as related activity records. The Fields table maps each displayed
 * field to an event JSON property, and GetFieldValue turns one event's JSON into the value for a
 * field. SearchAsync pages through the calendar view between the search dates and keeps each event
 * where some attendee has one of the given addresses. Each match is turned into a record by the
 * inherited GetRelatedDataRecordFromJson and added to a ConcurrentBag, which accepts adds from
 * several threads.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Logging;

namespace CrmAddin.GraphContacts.Api
{
    public class GraphEventRelatedRecordType : GraphRelatedActivityRecordType
    {
        /// <summary>
        /// Comma-separated event properties; it includes attendees, which SearchAsync filters on
        /// although no field displays it.
        /// </summary>
        internal const string SelectList = "bodyPreview,id,subject,start,end,showAs,importance,sensitivity,categories,webLink,attendees";

        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Preview", "bodyPreview"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Subject", "subject"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Start", "start"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "End", "end"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Status", "showAs"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Importance", "importance"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Sensitivity", "sensitivity"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Categories", "categories"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Link", "webLink"),
        };

        public GraphEventRelatedRecordType(GraphContactsAddin addin, string id, string name) : base(addin, id, name) { }

        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
            {
                return GraphContactsAddin.GetImage("Event");
            }
            else if (descriptor.WellKnownName == RelatedFieldWellKnownName.Id)
            {
                // Packs the Graph id and the web link into one string, joined by '|'.
                return $"{json["id"]}|{json["webLink"]}";
            }
            else if (descriptor.WellKnownName == RelatedFieldWellKnownName.DateTime)
            {
                // Converts the start from its named zone to UTC, using the offset in force on that
                // date: a 09:00 start in a zone at +02:00 gives 07:00 UTC.
                var date = (DateTime)json.SelectToken("start.dateTime");
                string timeZone = (string)json.SelectToken("start.timeZone");

                if (!string.IsNullOrEmpty(timeZone))
                {
                    try
                    {
                        var utcOffset = TimeZoneInfo.FindSystemTimeZoneById(timeZone).GetUtcOffset(date);
                        var d = new DateTimeOffset(date, utcOffset);
                        return d.UtcDateTime;
                    }
                    catch (TimeZoneNotFoundException)
                    {
                        // Possible to happen on some systems
                        Logger.Warning($"Time zone '{timeZone}' not found. Using default time zone.");
                    }
                }

                // Reached when the zone is empty or unknown; the start is then returned as
                // written, with no conversion.
                return date;
            }
            else
            {
                return base.GetFieldValue(descriptor, json);
            }
        }
        
        internal override async Task SearchAsync(ConcurrentBag<RelatedDataRecord> results, RelatedSearchParameters search, string[] emailAddresses)
        {
            GraphListResponse<JObject> events = await Client.GetCalendarViewAsync(
                Id, search.StartDate, search.EndDate, 100).ConfigureAwait(false);
            // Builds a JSONPath filter that matches any attendee with one of the addresses,
            // escaping backslashes and quotes first. For a@x and o'b@y it reads
            // attendees[?(@.emailAddress.address == 'a@x' || @.emailAddress.address == 'o\'b@y')].
            // A null address joins as an empty string.
            string emailFilter = $"attendees[?(@.emailAddress.address == '{string.Join("' || @.emailAddress.address == '", emailAddresses.Select(address => address?.Replace("\\", "\\\\").Replace("'", "\\'")))}')]";

            int got = 0;
            // Collects up to Offset + Count matches (Offset 20 and Count 10 gives 30); the first
            // Offset matches are not skipped here.
            int max = search.Offset + search.Count;

            while (got < max)
            {
                foreach (JObject e in events.Value)
                {
                    IEnumerable<JToken> respondent = e.SelectTokens(emailFilter);
                    // SelectTokens yields an empty sequence when no attendee matches, so only
                    // events with a matching attendee are kept.
                    if (respondent?.Any() == true)
                    {
                        results.Add(GetRelatedDataRecordFromJson(e));
                        // Stops reading this page once enough matches are collected.
                        if (++got >= max) break;
                    }
                }

                // An empty next link means the last page has been read.
                if (string.IsNullOrEmpty(events.NextLink)) return;

                events = await Client.GetNextAsync(events.NextLink).ConfigureAwait(false);
            }
        }
    }
}
