using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Device.CalneTo.Client.RestDTO
{
    public class UsersProfileResponseDto
    {
        [JsonProperty("data")]
        public UsersProfileDataDto Data { get; set; }

        public class UsersProfileDataDto
        {
            [JsonProperty("user")]
            public UserDto User { get; set; }
        }
    }
}
