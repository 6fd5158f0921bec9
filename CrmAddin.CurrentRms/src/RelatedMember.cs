/*
 * Maps one related-record JSON entry; each relatable_ key binds through the snake_case strategy.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.CurrentRms.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class RelatedMember
    {
        public string RelatableName { get; set; }
        /// <summary>
        /// The membership type arrives as free text and is not parsed into the MembershipTypes
        /// enum.
        /// </summary>
        public string RelatableMembershipType { get; set; }
        public long RelatableId { get; set; }
        public string RelatableType { get; set; }
    }
}
