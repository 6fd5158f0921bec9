/*
 * Describes one call in call_info and calls_list replies. It holds call, caller and callee
 * identities, transport and tracking ids, and start time, state, type and reason as raw strings.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.WsDTO
{
    public class CallInfoDto
    {
        [JsonProperty("call")] public CallDto Call { get; set; }
        [JsonProperty("callee")] public CallerDto Callee { get; set; }
        [JsonProperty("caller")] public CallerDto Caller { get; set; }
        [JsonProperty("start_time")] public string StartTime { get; set; }
        [JsonProperty("state")] public string State { get; set; }
        [JsonProperty("tracking_id")] public string TrackingId { get; set; }
        [JsonProperty("transport_id")] public string TransportId { get; set; }
        [JsonProperty("type")] public string Type { get; set; }
        /// <summary>
        /// The setter is internal, so code outside this assembly can read Reason but not assign it.
        /// Newtonsoft can still fill it, because the property has a JsonProperty attribute.
        /// </summary>
        [JsonProperty("reason")] public string Reason { get; internal set; }
    }
}
