using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Kustomer.Api.Types
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class Location
    {
        public string Type { get; set; }
        public string Address { get; set; }
        public string Address2 { get; set; }
        public string CityName { get; set; }
        public string RegionName { get; set; }
        public string ZipCode { get; set; }
        public string CountryName { get; set; }

        // The type alone does not make a location.
        public bool IsEmpty() => string.IsNullOrWhiteSpace(Address) && string.IsNullOrWhiteSpace(Address2) && string.IsNullOrWhiteSpace(CityName)
            && string.IsNullOrWhiteSpace(RegionName) && string.IsNullOrWhiteSpace(ZipCode) && string.IsNullOrWhiteSpace(CountryName);
    }
}
