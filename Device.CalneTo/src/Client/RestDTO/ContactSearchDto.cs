using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Device.CalneTo.Client.RestDTO
{
    public class ContactSearchDto
    {
        [JsonProperty("data")]
        public ContactSearchDataDto Data { get; set; }

        public class ContactSearchDataDto
        {
            [JsonProperty("contacts")]
            public ContactDataContactDto[] Contact { get; set; }
        }
    }
}
