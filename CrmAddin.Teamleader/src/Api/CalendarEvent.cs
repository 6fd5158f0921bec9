/*
 * Request body for creating a calendar event, written with the client's snake_case settings. Both
 * times go through TeamleaderDateTimeConverter.
 */
using System;
using CrmAddin.Teamleader.Api;
using Newtonsoft.Json;

namespace CrmAddin.Teamleader.Api
{
    public class CalendarEvent
    {
        public string ActivityTypeId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }

        [JsonConverter(typeof(TeamleaderDateTimeConverter))]
        public DateTimeOffset StartsAt { get; set; }

        [JsonConverter(typeof(TeamleaderDateTimeConverter))]
        public DateTimeOffset EndsAt { get; set; }

        public RecordRef[] Links { get; set; }
    }
}
