using Newtonsoft.Json;

namespace CrmAddin.Pipedrive.Api
{
    internal class User
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("company_domain")]
        public string CompanyDomain { get; set; }
    }
}
