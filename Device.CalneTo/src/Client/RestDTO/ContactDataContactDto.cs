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

        [JsonProperty("contact_id")]
        public string ContactId { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("display_name")]
        public string DisplayName { get; set; }

        [JsonProperty("job_title")]
        public string JobTitle { get; set; }

        [JsonProperty("department")]
        public string Department { get; set; }

        [JsonProperty("website")]
        public string Website { get; set; }

        [JsonProperty("company")]
        public string Company { get; set; }

        [JsonProperty("numbers")]
        public ContactNumberDto[] Numbers { get; set; }

        [JsonProperty("emails")]
        public ContactEmailDto[] Emails { get; set; }

        [JsonProperty("addresses")]
        public ContactAddressDto[] Addresses { get; set; }
    }
}
