using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Autotask.Rest
{
    /// <summary>
    /// A API Search endpoint.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class Search
    {
        /// <summary>
        /// The filter to use in the search.
        /// </summary>
        public Filter[] Filter { get; set; }

        /// <summary>
        /// the names of fields that should be included in the response.
        /// </summary>
        public string[] IncludeFields { get; set; }

        /// <summary>
        /// The maximum number of entities to return.
        /// </summary>
        public int? MaxRecords { get; set; }
    }
}
