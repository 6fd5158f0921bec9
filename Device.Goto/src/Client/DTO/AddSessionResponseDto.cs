/*
 * Response body of a session subscription request, read from its `request_valid` JSON field.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Linq;

namespace Device.Goto.Client.DTO
{
    public class AddSessionResponseDto
    {
        [Newtonsoft.Json.JsonProperty("request_valid")]
        public bool RequestValid { get; set; }
    }
}
