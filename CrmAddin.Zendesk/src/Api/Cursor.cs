using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Zendesk.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    internal class Cursor
    {
        public Meta Meta { get; set; }

        public Links Links { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    internal class Meta
    {
        /// <summary>
        /// When false, the after cursor and next link mark no further page.
        /// </summary>
        public bool HasMore { get; set; }
        public string AfterCursor { get; set; }
        public string BeforeCursor { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    internal class Links
    {
        /// <summary>
        /// A URI for the next page of records.
        /// </summary>
        public string Next { get; set; }

        /// <summary>
        /// A URI for the previous page of records.
        /// </summary>
        public string Prev { get; set; }
    }
}
