/*
 * HubSpot owner as read from JSON: first and last name plus the Id, matched to camelCase property
 * names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Hubspot.Api.Entities
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    internal class Owner
    {
        [JsonProperty]
        internal string FirstName { get; set; }

        [JsonProperty]
        internal string LastName { get; set; }

        [JsonProperty]
        internal string Id { get; set; }
    }
}
