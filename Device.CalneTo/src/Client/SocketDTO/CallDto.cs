using Newtonsoft.Json;

namespace Device.CalneTo.Client.SocketDTO
{
    public class CallDto
    {
        [JsonProperty("call_id")]
        public string CallId { get; set; }

        // The id the call had before (e.g. before a transfer), if it changed.
        [JsonProperty("old_call_id")]
        public string OldCallId { get; set; }

        // Null when the event does not change the state.
        [JsonProperty("state")]
        public State? State { get; set; }

        [JsonProperty("on_hold")]
        public bool OnHold { get; set; }

        // "in" or "out".
        [JsonProperty("direction")]
        public string Direction { get; set; }

        // True for a call this client asked for (make call).
        [JsonProperty("originate")]
        public bool Originate { get; set; }

        [JsonProperty("number")]
        public string Number { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("phone_id")]
        public string PhoneId { get; set; }
    }
}
