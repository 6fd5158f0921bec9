/*
 * Login reply, from which only the session id is read.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.RestDTO
{
    public class LoginResponseDto
    {
        [JsonProperty("session_id")]
        public string SessionId { get; set; }
    }
}
