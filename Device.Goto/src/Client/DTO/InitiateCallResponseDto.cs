/*
 * Reply to a call start, holding the new call's id from `call_id`.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Linq;

namespace Device.Goto.Client.DTO
{
    public class InitiateCallResponseDto
    {
        [Newtonsoft.Json.JsonProperty("call_id")]
        public string CallId { get; set; }
    }
}
