/*
 * Request body for a batch read, which Newtonsoft.Json writes with camelCase names: the property
 * names to return and Inputs, each carrying one record Id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Hubspot.Api
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    internal class BatchReadBody
    {
        [JsonProperty]
        internal string[] Properties { get; set; }

        [JsonProperty]
        internal Input[] Inputs { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    internal class Input
    {
        [JsonProperty]
        internal string Id { get; set; }
    }
}
