using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Device.CalneTo.Client.RestDTO
{
    public class PhoneDto
    {
        [JsonProperty("phone_id")]
        public string PhoneId { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("human_name")]
        public string HumanName { get; set; }

        [JsonProperty("sip_endpoint")]
        public string SipEndpoint { get; set; }

        [JsonProperty("user_agent")]
        public string UserAgent { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("registered")]
        public int Registered { get; set; }
    }
}
