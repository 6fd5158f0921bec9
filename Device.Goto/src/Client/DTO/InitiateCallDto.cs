/*
 * Body for starting a call. It holds the number to dial, whether to auto-answer, and a nested
 * FromDto naming the originating line.
 */
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Linq;

namespace Device.Goto.Client.DTO
{
    public class InitiateCallDto
    {
        [Newtonsoft.Json.JsonProperty("autoAnswer")]
        public bool AutoAnswer { get; set; }

        [Newtonsoft.Json.JsonProperty("dialString")]
        public string DialString { get; set; }

        [Newtonsoft.Json.JsonProperty("from")] public FromDto From { get; set; }
    }

    public class FromDto
    {
        [Newtonsoft.Json.JsonProperty("lineId")]
        public string LineId { get; set; }
    }
}
