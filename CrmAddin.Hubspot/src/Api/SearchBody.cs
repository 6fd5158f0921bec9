/*
 * Search request body; with ItemNullValueHandling.Ignore, null properties such as After or Sorts
 * are left out of the JSON, while Limit, an int, is always written.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Hubspot.Api
{

    /// <summary>
    /// https://developers.hubspot.com/docs/api/crm/search
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    internal class SearchBody
    {
        [JsonProperty]
        internal FilterGroup[] FilterGroups { get; set; }

        [JsonProperty]
        internal SortingRule[] Sorts { get; set; }

        [JsonProperty]
        internal string[] Properties { get; set; }

        [JsonProperty]
        internal int Limit { get; set; }

        [JsonProperty]
        internal string After { get; set; }
    }
}
