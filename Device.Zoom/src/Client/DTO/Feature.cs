/*
 * Carries account feature limits and switches bound from JSON by key, and a key missing from the
 * payload leaves its property at the default of false or zero.
 */
using Newtonsoft.Json;

namespace Device.Zoom.Client.DTO
{
    public class Feature
    {
        [JsonProperty("meeting_capacity")]
        public long MeetingCapacity { get; set; }

        [JsonProperty("large_meeting")]
        public bool LargeMeeting { get; set; }

        [JsonProperty("webinar")]
        public bool Webinar { get; set; }

        [JsonProperty("zoom_events")]
        public bool ZoomEvents { get; set; }

        [JsonProperty("cn_meeting")]
        public bool CnMeeting { get; set; }

        [JsonProperty("in_meeting")]
        public bool InMeeting { get; set; }

        [JsonProperty("zoom_phone")]
        public bool ZoomPhone { get; set; }

        /// <summary>
        /// This is a string rather than a flag, so the JSON value is kept as text.
        /// </summary>
        [JsonProperty("concurrent_meeting")]
        public string ConcurrentMeeting { get; set; }
    }
}
