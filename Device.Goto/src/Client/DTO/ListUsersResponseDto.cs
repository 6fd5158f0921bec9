/*
 * Shapes a list-of-users reply: ListUsersResponseDto wraps an items array of UserDto, each
 * carrying id, name and number as plain strings bound by [JsonProperty].
 */
using Device.Goto.Client.Utils;
using Newtonsoft.Json;



namespace Device.Goto.Client.DTO
{
    public class ListUsersResponseDto
    {
        [JsonProperty("items")]
        public UserDto[] Items { get; set; }
    }

    public class UserDto
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("number")]
        public string Number { get; set; }
    }
}
