/*
 * One sort criterion for a search: the property to sort on and a direction.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Hubspot.Api
{
    /// <summary>
    /// https://developers.hubspot.com/docs/api/crm/search
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    internal class SortingRule
    {
        [JsonProperty]
        internal string PropertyName { get; set; }

        /// <summary>
        /// Holds one of the SortOrder strings, DESCENDING or ASCENDING, as it is sent in the JSON.
        /// </summary>
        [JsonProperty]
        internal string Direction { get; set; }

        /// <summary>
        /// https://developers.hubspot.com/docs/api/crm/search
        /// </summary>
        internal static class SortOrder
        {
            internal const string Descending = "DESCENDING";
            internal const string Ascending = "ASCENDING";
        }
    }


}
