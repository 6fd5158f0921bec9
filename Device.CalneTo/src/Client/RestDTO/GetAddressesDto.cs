using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Device.CalneTo.Client.RestDTO
{
    public class GetAddressesDto
    {
        [JsonProperty("data")]
        public GetAddressesDataDto Data { get; set; }

        public class GetAddressesDataDto
        {
            [JsonProperty("addresses")]
            public ContactAddressDto[] Addresses { get; set; }
        }
    }
}
