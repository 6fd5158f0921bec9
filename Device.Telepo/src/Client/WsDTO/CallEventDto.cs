/*
 * Maps a call event pushed over the WebSocket. ParseMessage tries it last in RegisteredResponses,
 * and HandleResponse passes it to MessageHandler unless a SendForResult<CallEventDto> is waiting.
 * Keys are snake_case except "termination-reason", which uses a hyphen.
 */
namespace Device.Telepo.Client.WsDTO
{
    using Newtonsoft.Json;

    public class CallEventDto
    {
        /// <summary>
        /// Kept as a long. Nothing here orders events by it.
        /// </summary>
        [JsonProperty("seq_num")]
        public long SeqNum { get; set; }

        [JsonProperty("call_id")]
        public string CallId { get; set; }

        [JsonProperty("branch_id")]
        public string BranchId { get; set; }

        /// <summary>
        /// Kept as the raw string, with no date parsing.
        /// </summary>
        [JsonProperty("timestamp")]
        public string Timestamp { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        /// <summary>
        /// The key has a hyphen, unlike the other keys, so renaming the attribute breaks the
        /// mapping.
        /// </summary>
        [JsonProperty("termination-reason")]
        public string TerminationReason { get; set; }

        [JsonProperty("direction")]
        public string Direction { get; set; }

        [JsonProperty("local_email")]
        public string LocalEmail { get; set; }

        [JsonProperty("local_user_id")]
        public string LocalUserId { get; set; }

        [JsonProperty("local_number")]
        public string LocalNumber { get; set; }

        [JsonProperty("device_type")]
        public string DeviceType { get; set; }

        [JsonProperty("remote_email")]
        public string RemoteEmail { get; set; }

        [JsonProperty("remote_user_id")]
        public string RemoteUserId { get; set; }

        [JsonProperty("remote_number")]
        public string RemoteNumber { get; set; }
    }
}
