using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Zendesk.Api
{
    /// <summary>
    /// A paginated response
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    internal class PagedResult
    {
        /// <summary>
        /// When paginating, the URL to the next page of results.
        /// </summary>
        public string NextPage { get; set; }
        /// <summary>
        /// The count of all records available.
        /// Note: Count is an absolute value that can be slow to calculate and is therefore frequently estimated and not returned for some endpoints.
        /// </summary>
        public int? Count { get; set; }
    }
}
