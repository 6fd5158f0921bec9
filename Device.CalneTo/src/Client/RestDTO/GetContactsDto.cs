using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Device.CalneTo.Client.RestDTO
{
    public class GetContactsDto
    {
        [JsonProperty("data")]
        public GetContactsDataDto Data { get; set; }

        public class GetContactsDataDto
        {
            [JsonProperty("contacts")]
            public ContactDataContactDto[] Contacts { get; set; }
        }
    }
}
