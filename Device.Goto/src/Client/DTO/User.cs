/*
 * Maps a user object whose "roles" key deserializes into a nested Roles instance.
 */
using Newtonsoft.Json;

namespace Device.Goto.Client.DTO
{
    public class User
    {
        [JsonProperty("externalId")]
        public string ExternalId { get; set; }

        [JsonProperty("roles")]
        public Roles Roles { get; set; }
    }
}
