/*
 * Session details from the service: session id, environment, realm, user, language and its
 * direction, time zone, and the in and out format strings for dates and times. Flags such as
 * is_super_user are longs, not booleans. The format strings are stored as received, and nothing
 * here applies them.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.RestDTO
{
    public class SessionDataResponseDto
    {
        [JsonProperty("session_id")]
        public string SessionId { get; set; }

        [JsonProperty("i_env")]
        public long IEnv { get; set; }

        [JsonProperty("language_direction")]
        public string LanguageDirection { get; set; }

        [JsonProperty("out_date_format")]
        public string OutDateFormat { get; set; }

        [JsonProperty("realm")]
        public string Realm { get; set; }

        [JsonProperty("env_name")]
        public string EnvName { get; set; }

        [JsonProperty("user")]
        public string User { get; set; }

        [JsonProperty("out_time_format")]
        public string OutTimeFormat { get; set; }

        [JsonProperty("out_date_time_format")]
        public string OutDateTimeFormat { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        [JsonProperty("in_time_format")]
        public string InTimeFormat { get; set; }

        /// <summary>
        /// Kept as a whole number alongside the tz name and the i_time_zone id, with no conversion
        /// done here.
        /// </summary>
        [JsonProperty("tz_offset")]
        public long TzOffset { get; set; }

        [JsonProperty("in_date_format")]
        public string InDateFormat { get; set; }

        [JsonProperty("tz")]
        public string Tz { get; set; }

        [JsonProperty("i_time_zone")]
        public long ITimeZone { get; set; }

        [JsonProperty("is_super_user")]
        public long IsSuperUser { get; set; }
    }
}
