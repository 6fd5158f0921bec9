/*
 * Link on a member: reads match LinkTypeName "Website", while creation sets only Address and
 * TypeId.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.CurrentRms.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class Link
    {
        public string Address { get; set; }
        public string LinkTypeName { get; set; }
        public long TypeId { get; set; }
    }
}
