/*
 * Error object inside an API error response; its Message becomes the user-facing text.
 */
namespace CrmAddin.BridgeIt.BridgeItApi
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Error
    { 
        public string Code { get; set; }

        public string Message { get; set; }

        public JToken[] Details { get; set; }

        /// <summary>
        /// The JSON key is lowercase "innererror".
        /// </summary>
        [JsonProperty("innererror")]
        public InnerError InnerError { get; set; }
    }
}
