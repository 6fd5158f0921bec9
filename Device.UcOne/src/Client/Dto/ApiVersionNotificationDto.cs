/*
 * Models the APIVersion notification, whose parameters carry a version string.
 */
using Newtonsoft.Json;

namespace Device.UcOne.Client.Dto
{
    [Common.NotificationEventName("APIVersion")]
    public class ApiVersionNotificationDto : NotificationWithParametersDto<ApiVersionNotificationDto.ParametersDto>
    {
        public class ParametersDto
        {
            /// <summary>
            /// Json.NET still fills this private property because it carries the JsonProperty
            /// attribute.
            /// </summary>
            [JsonProperty("version")] private string Version { get; set; }
        }
        
    }
}
