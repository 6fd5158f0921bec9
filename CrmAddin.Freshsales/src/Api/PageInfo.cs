/*
 * Paging metadata read from snake_case JSON, holding the page count and the record total, with
 * unknown members ignored.
 */
using Newtonsoft.Json;

namespace CrmAddin.Freshsales.Api
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy),
        MissingMemberHandling = MissingMemberHandling.Ignore)]
    public class PageInfo
    {
        public int TotalPages { get; set; }
        public long Total { get; set; }
    }
}
