using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Device.CalneTo.Client.RestDTO
{
    public class VerifyResponseDto
    {
        [JsonProperty("data")]
        public VerifyDataDto Data { get; set; }

        public class VerifyDataDto
        {
            [JsonProperty("token")]
            public string Token { get; set; }
        }
    }
}
