using Newtonsoft.Json;

namespace CrmAddin.Bigin.Api
{
    public class User
    {
        public string Id { get; set; }

        [JsonProperty("full_name")]
        public string FullName { get; set; }
    }
}
