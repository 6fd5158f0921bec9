/*
 * Organization record that adds domain names to its base fields; null-valued properties are left
 * out when it is serialized.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;

namespace CrmAddin.Zendesk.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    internal class OrganizationRecord : ZendeskBase
    {
        public IReadOnlyList<string> DomainNames { get; set; }
    }
}
