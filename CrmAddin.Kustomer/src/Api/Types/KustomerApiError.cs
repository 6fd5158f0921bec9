using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Kustomer.Api.Types
{
    // One entry of the API's "errors" array.
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class KustomerApiError
    {
        public int? Status { get; set; }
        public string Code { get; set; }
        public string Title { get; set; }
        public string Detail { get; set; }
        public JObject Source { get; set; }
    }
}
