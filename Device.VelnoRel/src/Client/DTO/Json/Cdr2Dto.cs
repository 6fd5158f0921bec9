/*
 * Maps one record keyed by cdr_id to typed properties, mixing strings, an int and several longs,
 * so unlike the string-only DTOs its shape matters when reading.
 */
namespace Device.VelnoRel.Client.DTO.Json
{
    using Newtonsoft.Json;

    public class Cdr2Dto
    {
        [JsonProperty("uid")]
        public string Uid { get; set; }

        [JsonProperty("domain")]
        public string Domain { get; set; }

        [JsonProperty("cdr_id")]
        public string CdrId { get; set; }

        [JsonProperty("type")]
        public int Type { get; set; }

        [JsonProperty("time_start")]
        public long TimeStart { get; set; }

        /// <summary>
        /// TimeAnswer and TimeRelease are long?, so JSON null or an absent key stays null.
        /// TimeStart, Duration, Onnet and Hide are plain long: an absent key yields 0, and a JSON
        /// null makes deserialization throw.
        /// </summary>
        [JsonProperty("time_answer")]
        public long? TimeAnswer { get; set; }

        [JsonProperty("time_release")]
        public long? TimeRelease { get; set; }

        [JsonProperty("duration")]
        public long Duration { get; set; }

        [JsonProperty("orig_to_uri")]
        public string OrigToUri { get; set; }

        [JsonProperty("number")]
        public string Number { get; set; }

        /// <summary>
        /// Name is typed object, so a JSON string arrives as a string and an object or array
        /// arrives as a JToken. Callers must check the type before use.
        /// </summary>
        [JsonProperty("name")]
        public object Name { get; set; }

        [JsonProperty("onnet")]
        public long Onnet { get; set; }

        [JsonProperty("hide")]
        public long Hide { get; set; }

        [JsonProperty("tag")]
        public string Tag { get; set; }
    }
}
