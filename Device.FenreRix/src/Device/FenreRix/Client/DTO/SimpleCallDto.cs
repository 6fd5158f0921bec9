/*
 * Request body that MakeSimplePhoneCall posts: an extension and one view holding the source and
 * destination.
 */
using Newtonsoft.Json;

namespace Device.FenreRix.Client.DTO
{
    public class SimpleCallDto
    {
        [JsonProperty("extension")]
        public string Extension { get; set; }

        [JsonProperty("phoneCallView")]
        public PhoneCallViewDto[] PhoneCallView { get; set; }
    }
}
