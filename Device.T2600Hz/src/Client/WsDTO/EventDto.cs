/*
 * Maps a websocket event frame: its action, subscription keys, event name and routing key, with
 * the JSON data object deserialized as call event details.
 */
using Newtonsoft.Json;

namespace Device.T2600Hz.Client.WsDTO
{
    public class EventDto
    {
        [JsonProperty("action")]
        public string Action { get; set; }

        [JsonProperty("subscribed_key")]
        public string SubscribedKey { get; set; }

        [JsonProperty("subscription_key")]
        public string SubscriptionKey { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("routing_key")]
        public string RoutingKey { get; set; }

        /// <summary>
        /// The JSON field is data, but it is read into a CallEventDto.
        /// </summary>
        [JsonProperty("data")]
        public CallEventDto CallEvent { get; set; }
    }
}
