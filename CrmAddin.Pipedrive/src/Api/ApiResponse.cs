using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Pipedrive.Api
{
    internal class ApiResponse<T>
    {
        [JsonProperty("success")]
        public bool Success { get; set; }

        [JsonProperty("data")]
        public T Data { get; set; }

        [JsonProperty("additional_data")]
        public JObject AdditionalData { get; set; }
    }
}
