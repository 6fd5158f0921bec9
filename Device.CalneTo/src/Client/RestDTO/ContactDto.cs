using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Device.CalneTo.Client.RestDTO
{
    public class ContactDto
    {
        [JsonProperty("data")]
        public ContactDataDto Data { get; set; }

        public class ContactDataDto
        {
            [JsonProperty("contact")]
            public ContactDataContactDto Contact { get; set; }
        }
    }
}
