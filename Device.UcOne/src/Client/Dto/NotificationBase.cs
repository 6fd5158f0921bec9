/*
 * Base shapes for notifications: each one has an event name, and those with a body add a typed
 * parameters object.
 */
using Newtonsoft.Json;

namespace Device.UcOne.Client.Dto
{
    public class NotificationDto
    {
        [JsonProperty("event")]
        public string Event { get; set; }
    }

    public class NotificationWithParametersDto<T> : NotificationDto where T : class
    {
        [JsonProperty("parameters")]
        public T Parameters { get; set; }
    }
}
