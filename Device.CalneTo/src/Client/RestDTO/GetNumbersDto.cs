using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Device.CalneTo.Client.RestDTO
{
    public class GetNumbersDto
    {
        [JsonProperty("data")]
        public GetNumbersDataDto Data { get; set; }

        public class GetNumbersDataDto
        {
            [JsonProperty("numbers")]
            public ContactNumberDto[] Numbers { get; set; }
        }
    }
}
