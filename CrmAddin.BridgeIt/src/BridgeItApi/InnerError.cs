/*
 * Nested diagnostic detail of an Error; "stacktrace" maps to StackTrace.
 */
namespace CrmAddin.BridgeIt.BridgeItApi
{
    using Newtonsoft.Json;

    public class InnerError
    {
        public string Message { get; set; }

        public string Type { get; set; }

        [JsonProperty("stacktrace")]
        public string StackTrace { get; set; }
    }
}
