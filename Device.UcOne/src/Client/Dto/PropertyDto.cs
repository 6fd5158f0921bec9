/*
 * One contact property, shaped as {"property": {"key": ..., "value": ...}}, with both the key and
 * the value kept as strings.
 */
using Newtonsoft.Json;

namespace Device.UcOne.Client.Dto
{
    public class PropertyDto
    {
        [JsonProperty("property")]
        public InnerProperty Property { get; set; }

        public class InnerProperty
        {
            [JsonProperty("key")]
            public string Key { get; set; }
            
            [JsonProperty("value")]
            public string Value { get; set; }
        }
    }
}
