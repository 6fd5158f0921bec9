/*
 * Holds one phone user, returned on its own by GetPhoneUser and as an element of PhoneUsersDto
 * from GetPhoneUsers. The nested CallingPlanDto and PhoneNumberDto classes describe the entries of
 * the calling_plans and phone_numbers arrays.
 */
using Newtonsoft.Json;

namespace Device.Zoom.Client.DTO
{
    public partial class PhoneUserDto
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("phone_user_id")]
        public string PhoneUserId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("extension_number")]
        public string ExtensionNumber { get; set; }

        /// <summary>
        /// Both arrays stay null when their key is missing from the response, so callers must check
        /// before iterating.
        /// </summary>
        [JsonProperty("calling_plans")]
        public CallingPlanDto[] CallingPlans { get; set; }

        [JsonProperty("phone_numbers")]
        public PhoneNumberDto[] PhoneNumbers { get; set; }

        [JsonProperty("site_id")]
        public string SiteId { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }
        
        public partial class CallingPlanDto
        {
            [JsonProperty("type")]
            public long Type { get; set; }
        }

        public partial class PhoneNumberDto
        {
            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("number")]
            public string Number { get; set; }
        }
    }
}
