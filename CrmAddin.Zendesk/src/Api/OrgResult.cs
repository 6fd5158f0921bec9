/*
 * Response envelope holding the single organization under the organization key.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;


namespace CrmAddin.Zendesk.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    internal class OrgResult
    {
        public OrganizationRecord Organization { get; set; }
    }
}
