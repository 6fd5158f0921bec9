/*
 * One page of members from a search, with list metadata for paging.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.CurrentRms.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class MembersResponse
    {
        public Member[] Members { get; set; }
        public ListMetaData Meta { get; set; }
    }
}
