using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Device.CalneTo.Client.RestDTO
{
    public class ContactDataContactDto
    {
        // The colleague this address-book entry stands for, if any.
        [JsonProperty("reference_user")]
        public UserDto ReferenceUser { get; set; }
    }
}
