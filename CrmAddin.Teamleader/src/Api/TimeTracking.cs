/*
 * A time-tracking entry: its start time goes through TeamleaderDateTimeConverter and its Subject
 * refers to a record by type and id.
 */
using System;
using Newtonsoft.Json;

namespace CrmAddin.Teamleader.Api
{
    public class TimeTracking
    {
        [JsonConverter(typeof(TeamleaderDateTimeConverter))]
        public DateTimeOffset StartedAt { get; set; }

        public int Duration { get; set; }

        public RecordRef Subject { get; set; }

        public bool Invoiceable { get; set; }

        public string Description { get; set; }
    }
}
