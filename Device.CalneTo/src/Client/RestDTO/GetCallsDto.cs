using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Device.CalneTo.Client.RestDTO
{
    public class GetCallsDto
    {
        [JsonProperty("data")]
        public GetCallsDataDto Data { get; set; }

        public class GetCallsDataDto
        {
            [JsonProperty("total")]
            public int Total { get; set; }

            [JsonProperty("calls")]
            public CallEntryDto[] Calls { get; set; }
        }
    }
}
