/*
 * Holds one page of account users, the result of GetUsers, plus the inherited paging fields.
 */
using Newtonsoft.Json;

namespace Device.Zoom.Client.DTO
{
    public class UsersDto : PaginationDto
    {
        [JsonProperty("users")]
        public UserDto[] Users { get; set; }
    }
}
