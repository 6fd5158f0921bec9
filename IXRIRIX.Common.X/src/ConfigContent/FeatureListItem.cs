/*
 * A feature-list entry whose id and label are fixed at construction, plus an enabled flag,
 * serialized as "id", "label" and "enabled".
 */
using Newtonsoft.Json;

namespace IXRIRIX.Common.X.ConfigContent
{
    public class FeatureListItem
    {
        public FeatureListItem(string id, string label)
        {
            Id = id;
            Label = label;
        }
        [JsonProperty("id")]
        public string Id { get; }
        [JsonProperty("label")]
        public string Label { get; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }
    }
}
