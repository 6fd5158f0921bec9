/*
 * Primary postal address of a member. MemberRecordType reads it only, with County filling the
 * address book State field.
 */
using CrmAddin.CurrentRms.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.CurrentRms.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class MemberAddress
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string Postcode { get; set; }
        public string CountryName { get; set; }
    }
}
