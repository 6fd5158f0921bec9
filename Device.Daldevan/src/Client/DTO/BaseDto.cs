/*
 * Base for REST response bodies, holding the top-level JSON "Result" value as a string.
 */
using Newtonsoft.Json;

namespace Device.Daldevan.Client.DTO
{
    public abstract class BaseDto
    {
        [JsonProperty("Result")]
        public string Result { get; set; }
    }
}
