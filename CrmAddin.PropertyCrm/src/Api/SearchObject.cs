/*
 * Search criteria by contact type, phone, email or names, paged by limit and offset; null criteria
 * are left out of the JSON.
 */
using Newtonsoft.Json;

namespace CrmAddin.PropertyCrm.Api
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class SearchObject
    {
        [JsonProperty("firmid")]
        public string FirmId { get; set; }

        public string[] ContactTypes { get; set; }

        public string E164PhoneNumber { get; set; }

        public string EmailAddress { get; set; }

        public string[] Names { get; set; }

        /// <summary>
        /// Never null, so always written, even at zero.
        /// </summary>
        public int Limit { get; set; }

        public int Offset { get; set; }
    }
}
