using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Device.CalneTo.Client.RestDTO
{
    public class UserDto
    {
        [JsonProperty("user_id")]
        public string UserId { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("full_name")]
        public string FullName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("department")]
        public string Department { get; set; }

        [JsonProperty("group_id")]
        public string GroupId { get; set; }

        [JsonProperty("profile_picture")]
        public string ProfilePicture { get; set; }

        [JsonProperty("active")]
        public bool Active { get; set; }

        // Keyed by phone id.
        [JsonProperty("phones")]
        public Dictionary<string, PhoneDto> Phones { get; set; }

        [JsonProperty("numbers")]
        public Dictionary<string, NumberDto> Numbers { get; set; }
    }
}
