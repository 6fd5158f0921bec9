/*
 * Maps the reply to a call request, where the call id sits inside a nested "call" object.
 */
namespace Device.Telepo.Client.RestDTO
{
    using Newtonsoft.Json;

    public class CallDto
    {
        [JsonProperty("call")]
        public CallDto1 Call { get; set; }

        public class CallDto1
        {
            /// <summary>
            /// MakeCall returns this id, and Hangup takes an id of this kind.
            /// </summary>
            [JsonProperty("callId")]
            public string CallId { get; set; }
        }
    }
}
