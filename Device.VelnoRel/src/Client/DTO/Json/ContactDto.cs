/*
 * Carries one contact as JSON: the domain, user, uid and contact_id keys, names, phone numbers,
 * email, fax, group and site, plus object and action keys. Every property is a string, so a
 * missing key reads as null.
 */
namespace Device.VelnoRel.Client.DTO.Json
{
    using Newtonsoft.Json;

    public class ContactDto
    {
        [JsonProperty("object")]
        public string Object { get; set; }

        [JsonProperty("action")]
        public string Action { get; set; }

        [JsonProperty("domain")]
        public string Domain { get; set; }

        [JsonProperty("user")] 
        public string User { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("home_phone")]
        public string HomePhone { get; set; }

        [JsonProperty("cell_phone")]
        public string CellPhone { get; set; }

        [JsonProperty("work_phone")]
        public string WorkPhone { get; set; }

        [JsonProperty("format")]
        public string Format { get; set; }

        [JsonProperty("uid")]
        public string Uid { get; set; }

        /// <summary>
        /// Tags is a single string, not a list, so any splitting into separate tags is up to the
        /// caller.
        /// </summary>
        [JsonProperty("tags")]
        public string Tags { get; set; }

        [JsonProperty("contact_id")]
        public string ContactId { get; set; }

        [JsonProperty("presence")]
        public string Presence { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("group")]
        public string Group { get; set; }

        [JsonProperty("site")]
        public string Site { get; set; }

        /// <summary>
        /// Only Message carries NullValueHandling.Ignore. When it is null, the message key is left
        /// out of serialized output. Other null properties are written according to the
        /// serializer's own settings, which include them as null by default.
        /// </summary>
        [JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
        public string Message { get; set; }

        [JsonProperty("fax")]
        public string Fax { get; set; }
    }
}
