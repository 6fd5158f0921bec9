/*
 * Holds paging counts read from JSON, whose snake_case keys such as total_row_count bind to these
 * properties.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.CurrentRms.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class ListMetaData
    {

        public long TotalRowCount { get; set; }
        public long RowCount { get; set; }
        public long Page { get; set; }
        public long PerPage { get; set; }

    }
}
