/*
 * Generic envelope shared by every push event: the event name, a numeric timestamp, and a payload
 * whose object field is deserialized as T. Each subclass sets T to its own ObjectDto.
 */
using Newtonsoft.Json;

namespace Device.Zoom.Client.WsDTO
{
    public class EventDto<T>
    {
        [JsonProperty("event")]
        public string Event { get; set; }

        [JsonProperty("payload")]
        public PayloadDto<T> Payload { get; set; }

        [JsonProperty("event_ts")]
        public long EventTs { get; set; }

        /// <summary>
        /// Payload.Object holds the event-specific data, and it is null when the message has no
        /// object key.
        /// </summary>
        public class PayloadDto<TObject>
        {
            [JsonProperty("account_id")]
            public string AccountId { get; set; }
            
            [JsonProperty("object")]
            public TObject Object { get; set; }
        }
    }
}
