/*
 * Maps the contact info reply that GetContactInfo requests with jsonver=2. The top level holds
 * identity, call and list flags, and the preferred number. Presence holds nested access settings,
 * role and capabilities, plus an ActivityDto for the current activity. Nested objects are null
 * when their key is absent.
 */
namespace Device.Telepo.Client.RestDTO
{
    using Newtonsoft.Json;

    public class ContactInfoDto
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("firstname")]
        public string Firstname { get; set; }

        [JsonProperty("lastname")]
        public string Lastname { get; set; }

        [JsonProperty("company")]
        public string Company { get; set; }

        [JsonProperty("presence")]
        public PresenceDto Presence { get; set; }

        [JsonProperty("incall")]
        public bool Incall { get; set; }

        [JsonProperty("inlist")]
        public bool Inlist { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Read as a long, not as vCard text, so a non-numeric value in this field makes
        /// deserialization fail.
        /// </summary>
        [JsonProperty("vcard")]
        public long Vcard { get; set; }

        [JsonProperty("contactStatus")]
        public string ContactStatus { get; set; }

        [JsonProperty("preferredNumber")]
        public string PreferredNumber { get; set; }

        [JsonProperty("collaboration")]
        public bool Collaboration { get; set; }

        /// <summary>
        /// Every access field is kept as a raw string, and no enum mapping is done here.
        /// </summary>
        public class PresenceDto
        {
            [JsonProperty("futurePresenceAccess")]
            public string FuturePresenceAccess { get; set; }

            [JsonProperty("activityAccess")]
            public string ActivityAccess { get; set; }

            [JsonProperty("roleAccess")]
            public string RoleAccess { get; set; }

            [JsonProperty("noteAccess")]
            public string NoteAccess { get; set; }

            [JsonProperty("role")]
            public string Role { get; set; }

            [JsonProperty("activity")]
            public ActivityDto Activity { get; set; }

            [JsonProperty("idle")]
            public bool Idle { get; set; }

            [JsonProperty("available")]
            public bool Available { get; set; }

            /// <summary>
            /// Null when the key is absent, and empty when the server sends an empty array.
            /// </summary>
            [JsonProperty("capabilities")]
            public string[] Capabilities { get; set; }
        }

        /// <summary>
        /// The activity shown for the contact. It has its own Available flag, separate from
        /// PresenceDto.Available.
        /// </summary>
        public class ActivityDto
        {
            [JsonProperty("id")]
            public string Id { get; set; }

            /// <summary>
            /// Kept as the raw string sent by the server and not parsed as a date.
            /// </summary>
            [JsonProperty("expiration")]
            public string Expiration { get; set; }

            [JsonProperty("available")]
            public bool Available { get; set; }
        }
    }
}
