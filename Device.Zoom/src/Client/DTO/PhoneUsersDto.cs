/*
 * Holds one page of phone users, the result of GetPhoneUsers, plus the inherited paging fields.
 */
using Newtonsoft.Json;

namespace Device.Zoom.Client.DTO
{
    public class PhoneUsersDto : PaginationDto
    {
        [JsonProperty("users")]
        public PhoneUserDto[] Users { get; set; }
    }
}
