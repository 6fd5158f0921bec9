using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Device.CalneTo.Client.RestDTO
{
    public class CallEntryDto
    {
        [JsonProperty("call_entry_id")]
        public string CallEntryId { get; set; }

        [JsonProperty("from_user_id")]
        public string FromUserId { get; set; }

        [JsonProperty("from_number")]
        public string FromNumber { get; set; }

        [JsonProperty("from_status")]
        public string FromStatus { get; set; }

        [JsonProperty("to_number")]
        public string ToNumber { get; set; }

        [JsonProperty("to_status")]
        public string ToStatus { get; set; }

        [JsonProperty("attempt")]
        public TimeDto Attempt { get; set; }

        [JsonProperty("end")]
        public TimeDto End { get; set; }

        public class TimeDto
        {
            [JsonProperty("date")]
            public DateTimeOffset Date { get; set; }
        }
    }
}
