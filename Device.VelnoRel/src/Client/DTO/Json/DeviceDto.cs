/*
 * Describes one device registration in JSON: the subscriber's name, domain, login and scope, the
 * aor and aor_user, contact, user agent, source, and registration timing. Expires is the only
 * numeric field. The rest are strings, including both registration times, which are not parsed
 * here.
 */
namespace Device.VelnoRel.Client.DTO.Json
{
    using Newtonsoft.Json;

    public class DeviceDto
    {
        [JsonProperty("subscriber_name")]
        public string SubscriberName { get; set; }

        [JsonProperty("aor")]
        public string Aor { get; set; }

        [JsonProperty("mode")]
        public string Mode { get; set; }

        [JsonProperty("user_agent")]
        public string UserAgent { get; set; }

        [JsonProperty("received_from")]
        public string ReceivedFrom { get; set; }

        [JsonProperty("contact")]
        public string Contact { get; set; }

        /// <summary>
        /// RegistrationTime and RegistrationExpiresTime stay as text. Comparing them with each
        /// other or with Expires requires the caller to parse them first.
        /// </summary>
        [JsonProperty("registration_time")]
        public string RegistrationTime { get; set; }

        [JsonProperty("subscriber_domain")]
        public string SubscriberDomain { get; set; }

        [JsonProperty("authentication_key")]
        public string AuthenticationKey { get; set; }

        [JsonProperty("call_processing_rule")]
        public string CallProcessingRule { get; set; }

        [JsonProperty("registration_expires_time")]
        public string RegistrationExpiresTime { get; set; }

        /// <summary>
        /// Expires is a plain long. An absent key yields 0, which cannot be told apart from a real
        /// 0, and a JSON null makes deserialization throw.
        /// </summary>
        [JsonProperty("expires")]
        public long Expires { get; set; }

        [JsonProperty("callid_emgr")]
        public string CallidEmgr { get; set; }

        [JsonProperty("hostname")]
        public string Hostname { get; set; }

        [JsonProperty("sub_fullname")]
        public string SubFullname { get; set; }

        [JsonProperty("sub_login")]
        public string SubLogin { get; set; }

        [JsonProperty("aor_user")]
        public string AorUser { get; set; }

        [JsonProperty("sub_scope")]
        public string SubScope { get; set; }

        /// <summary>
        /// ndperror is carried as text alongside the device data; null means the key was absent or
        /// explicitly null.
        /// </summary>
        [JsonProperty("ndperror")]
        public string Ndperror { get; set; }
    }
}
