/*
 * Maps basic user identity fields from JSON.
 */
using Newtonsoft.Json;

namespace Device.Goto.Client.DTO
{
    public class UserInfo
    {
        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("first")]
        public string First { get; set; }

        [JsonProperty("last")]
        public string Last { get; set; }

        /// <summary>
        /// FullName is read from its own key and is not built from First and Last.
        /// </summary>
        [JsonProperty("fullName")]
        public string FullName { get; set; }
    }
}
