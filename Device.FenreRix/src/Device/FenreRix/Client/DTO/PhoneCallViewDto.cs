/*
 * Describes one view of a call and is shared by the cdr list, the self-call list and the
 * simple-call request. Every field except the two lists is a plain string.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using IXRIRIX.Common.Misc.Converters;

namespace Device.FenreRix.Client.DTO
{
    public class PhoneCallViewDto
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("extension")]
        public string Extension { get; set; }

        [JsonProperty("answered")]
        public string Answered { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("callerId")]
        public string CallerId { get; set; }

        /// <summary>
        /// Source and Destination both deserialize through SingleOrArrayConverter&lt;string&gt;;
        /// MakeSimplePhoneCall fills each with exactly one element.
        /// </summary>
        [JsonProperty("source")]
        [JsonConverter(typeof(SingleOrArrayConverter<string>))]
        public List<string> Source { get; set; }

        [JsonProperty("destination")]
        [JsonConverter(typeof(SingleOrArrayConverter<string>))]
        public List<string> Destination { get; set; }

        [JsonProperty("flow")]
        public string Flow { get; set; }

        [JsonProperty("holder")]
        public string Holder { get; set; }
    }
}
