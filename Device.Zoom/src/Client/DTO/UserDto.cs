/*
 * Holds one account user, returned on its own by GetUser and as an element of UsersDto from
 * GetUsers. Newtonsoft converts JSON strings into typed values here: Uri for the meeting and
 * picture links, DateTimeOffset for timestamps and long for numeric codes. A value that cannot be
 * converted to its property type makes deserialization of the whole object fail. CustomAttribute
 * describes each entry of the custom_attributes array.
 */
using System;
using Newtonsoft.Json;

namespace Device.Zoom.Client.DTO
{
    public partial class UserDto
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Type is read as a number, not as a label.
        /// </summary>
        [JsonProperty("type")]
        public long Type { get; set; }

        [JsonProperty("role_name")]
        public string RoleName { get; set; }

        [JsonProperty("pmi")]
        public long Pmi { get; set; }

        [JsonProperty("use_pmi")]
        public bool UsePmi { get; set; }

        [JsonProperty("personal_meeting_url")]
        public Uri PersonalMeetingUrl { get; set; }

        [JsonProperty("timezone")]
        public string Timezone { get; set; }

        /// <summary>
        /// Verified is read as a number, not as a JSON boolean.
        /// </summary>
        [JsonProperty("verified")]
        public long Verified { get; set; }

        [JsonProperty("dept")]
        public string Dept { get; set; }

        /// <summary>
        /// This property is not nullable: a missing key leaves default(DateTimeOffset), and an
        /// explicit JSON null cannot be assigned to it.
        /// </summary>
        [JsonProperty("last_login_time")]
        public DateTimeOffset LastLoginTime { get; set; }

        [JsonProperty("last_client_version")]
        public string LastClientVersion { get; set; }

        [JsonProperty("pic_url")]
        public Uri PicUrl { get; set; }

        [JsonProperty("host_key")]
        public string HostKey { get; set; }

        [JsonProperty("jid")]
        public string Jid { get; set; }

        /// <summary>
        /// The elements are untyped, so primitive JSON values arrive as .NET primitives and objects
        /// arrive as JToken instances. ImGroupIds, by contrast, requires strings.
        /// </summary>
        [JsonProperty("group_ids")]
        public object[] GroupIds { get; set; }

        [JsonProperty("im_group_ids")]
        public string[] ImGroupIds { get; set; }

        [JsonProperty("account_id")]
        public string AccountId { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        [JsonProperty("phone_country")]
        public string PhoneCountry { get; set; }

        [JsonProperty("phone_number")]
        public string PhoneNumber { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("role_id")]
        public string RoleId { get; set; }

        [JsonProperty("manager")]
        public string Manager { get; set; }

        [JsonProperty("created_at")]
        public DateTimeOffset CreatedAt { get; set; }

        /// <summary>
        /// Stays null when the user has no custom_attributes key.
        /// </summary>
        [JsonProperty("custom_attributes")]
        public CustomAttribute[] CustomAttributes { get; set; }
    }

    public partial class CustomAttribute
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
