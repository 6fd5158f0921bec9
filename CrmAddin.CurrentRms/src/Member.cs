/*
 * Member as sent and received in snake_case JSON, for lookups, searches and creation.
 * MemberRecordType null-checks every nested object and array before reading it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.CurrentRms.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class Member
    {
        /// <summary>
        /// Default-value handling is ignore, so a new member with Id 0 is posted without an id.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long Id { get; set; }
        public string Name { get; set; }
        public string MembershipType { get; set; }
        public MemberAddress PrimaryAddress { get; set; }
        public RelatedMember[] ParentMembers { get; set; }
        public Membership Membership { get; set; }
        public Identity Identity { get; set; }
        public string Description { get; set; }
        public Email[] Emails { get; set; }
        public Phone[] Phones { get; set; }
        public Icon Icon { get; set; }
        public Link[] Links { get; set; }
        /// <summary>
        /// Raw JSON, because its keys are custom field document layout names rather than fixed
        /// properties.
        /// </summary>
        public JObject CustomFields { get; set; }
    }
}
