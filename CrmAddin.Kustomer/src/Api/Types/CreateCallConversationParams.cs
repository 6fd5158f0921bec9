/*
 * Request body posted by CreateConversationAsync. Properties are written in camelCase, nulls are
 * skipped, and call details are nested under "custom".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using IXRIRIX.Common.Json;

namespace CrmAddin.Kustomer.Api.Types
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class CreateCallConversationParams
    {
        public string? Direction { get; set; }
        public string? Status { get; set; }
        public string? Name { get; set; }
        public CallCustomParams? Custom { get; set; }
    }
}
