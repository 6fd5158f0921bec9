/*
 * Maps a user-data reply: UserDataResponseDto pairs a UserData payload with the Meta class
 * declared in MeDto.cs. UserData splits into a User and a Tenants object whose Pbxes array lists
 * each Pbx with its extensions, phone numbers, permissions and user info. Each Extension in turn
 * nests a Mailbox and a Devices array.
 */
using System;
using Device.Goto.Client.Utils;
using Newtonsoft.Json;


namespace Device.Goto.Client.DTO
{
    public class UserDataResponseDto
    {
        [JsonProperty("data")]
        public UserData Data { get; set; }

        /// <summary>
        /// The same Meta type as MeDto, so any change to Meta affects both replies.
        /// </summary>
        [JsonProperty("meta")]
        public Meta Meta { get; set; }
    }

    public class UserData
    {
        [JsonProperty("user")]
        public User User { get; set; }

        [JsonProperty("tenants")]
        public Tenants Tenants { get; set; }
    }

    public class Tenants
    {
        /// <summary>
        /// Null when the key is missing, so iterate it only after a null check.
        /// </summary>
        [JsonProperty("pbxes")]
        public Pbx[] Pbxes { get; set; }
    }

    public class Pbx
    {
        [JsonProperty("domain")]
        public string Domain { get; set; }

        [JsonProperty("extensions")]
        public Extension[] Extensions { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("permissions")]
        public Permissions Permissions { get; set; }

        [JsonProperty("phoneNumbers")]
        public PhoneNumber[] PhoneNumbers { get; set; }

        /// <summary>
        /// A bool, so a missing v5 key reads as false rather than unknown.
        /// </summary>
        [JsonProperty("v5")]
        public bool V5 { get; set; }

        [JsonProperty("userInfo")]
        public UserInfo UserInfo { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// Unrelated to the object-typed Extension properties on FinalStep and UnavailableStep, which
    /// hold raw values rather than this class.
    /// </summary>
    public class Extension
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("number")]
        public string Number { get; set; }

        [JsonProperty("mailbox")]
        public Mailbox Mailbox { get; set; }

        [JsonProperty("devices")]
        public Device[] Devices { get; set; }
    }
}
