using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Kustomer.Api.Types
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class CustomerAttributes
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string CompanyName { get; set; }
        public JObject[] Emails { get; set; }
        public JObject[] Phones { get; set; }
        public JObject[] Urls { get; set; }
        public Location[] Locations { get; set; }
        public string AvatarUrl { get; set; }
        public DateTimeOffset? CreatedAt { get; set; }
        public DateTimeOffset? UpdatedAt { get; set; }
        public bool? Deleted { get; set; }
    }
}
