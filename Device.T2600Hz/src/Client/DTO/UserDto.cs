namespace Device.T2600Hz.Client.DTO;

using Newtonsoft.Json;

public class UserDto
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("first_name")]
    public string FirstName { get; set; }

    [JsonProperty("last_name")]
    public string LastName { get; set; }

    [JsonProperty("email")]
    public string Email { get; set; }

    [JsonProperty("presence_id")]
    public string PresenceId { get; set; }

    [JsonProperty("caller_id")]
    public CallerIdDto CallerId { get; set; }

    public class CallerIdDto
    {
        [JsonProperty("internal")]
        public NumberDto Internal { get; set; }
    }

    public class NumberDto
    {
        [JsonProperty("number")]
        public string Number { get; set; }
    }
}
