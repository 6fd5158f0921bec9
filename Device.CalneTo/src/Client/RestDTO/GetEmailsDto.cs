using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Device.CalneTo.Client.RestDTO
{
    public class GetEmailsDto
    {
        [JsonProperty("data")]
        public GetEmailsDataDto Data { get; set; }

        public class GetEmailsDataDto
        {
            [JsonProperty("emails")]
            public ContactEmailDto[] Emails { get; set; }
        }
    }
}
