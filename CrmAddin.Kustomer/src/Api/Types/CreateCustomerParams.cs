using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Kustomer.Api.Types
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class CreateCustomerParams
    {
        public string Name { get; set; }
        public string Company { get; set; }
        public JObject[] Emails { get; set; }
        public JObject[] Phones { get; set; }
        public JObject[] Urls { get; set; }
        public Location[] Locations { get; set; }
    }
}
