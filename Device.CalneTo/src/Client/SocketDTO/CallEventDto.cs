using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Device.CalneTo.Client.SocketDTO
{
    // The payload of a "call" socket event.
    public class CallEventDto
    {
        [JsonProperty("event"), JsonConverter(typeof(StringEnumConverter))]
        public CallEvent Event { get; set; }

        [JsonProperty("call")]
        public CallDto Call { get; set; }
    }
}
