/*
 * Carries a session id that serializes to JSON under the key session_id.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.CommonDTO
{
    public class AuthInfoDto
    {
        public AuthInfoDto(string sessionId)
        {
            SessionId = sessionId;
        }

        [JsonProperty("session_id")]
        public string SessionId { get; set; }
    }
}
