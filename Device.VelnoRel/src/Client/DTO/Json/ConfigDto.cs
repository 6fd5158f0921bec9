/*
 * Pairs one config_name with its config_value, both strings, and validates neither.
 */
namespace Device.VelnoRel.Client.DTO.Json
{
    using Newtonsoft.Json;

    public class ConfigDto
    {
        [JsonProperty("config_name")]
        public string ConfigName { get; set; }

        [JsonProperty("config_value")]
        public string ConfigValue { get; set; }
    }
}
