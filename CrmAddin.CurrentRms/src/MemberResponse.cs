/*
 * Reply envelope for one member, used by both lookup by id and member creation.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.CurrentRms.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class MemberResponse
    {
        public Member Member { get; set; }
        public SingleMetaData Meta { get; set; }
    }
}
