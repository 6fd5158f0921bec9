/*
 * Maps one phone number: its id, its dialstring and a set of capability flags for calls, SMS and
 * broadcasts.
 */
using Newtonsoft.Json;

namespace Device.Goto.Client.DTO
{
    public class PhoneNumber
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("dialstring")]
        public string Dialstring { get; set; }

        [JsonProperty("makeCalls")]
        public bool MakeCalls { get; set; }

        [JsonProperty("receiveCalls")]
        public bool ReceiveCalls { get; set; }

        /// <summary>
        /// The attribute sets the exact key "sendSMS", whose casing differs from the property name,
        /// when the object is serialized.
        /// </summary>
        [JsonProperty("sendSMS")]
        public bool SendSms { get; set; }

        [JsonProperty("receiveSMS")]
        public bool ReceiveSms { get; set; }

        [JsonProperty("broadcastSms")]
        public bool BroadcastSms { get; set; }

        [JsonProperty("broadcastVoice")]
        public bool BroadcastVoice { get; set; }
    }
}
