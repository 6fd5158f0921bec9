/*
 * Models ContactProperties: a contact's id, a capability string and a list of key/value
 * properties, with an indexer that fetches a value by key.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace Device.UcOne.Client.Dto
{
    [Common.NotificationEventName("ContactProperties")]
    public class ContactPropertiesNotificationDto : NotificationWithParametersDto<ContactPropertiesNotificationDto.ParametersDto>
    {
        public class ParametersDto
        {
            [JsonProperty("comms_caps")]
            public string CommsCaps { get; set; }
            
            [JsonProperty("id")]
            public long Id { get; set; }
            
            [JsonProperty("properties")]
            public PropertyDto[] Properties { get; set; }

            /// <summary>
            /// Returns the value of the first property whose key equals the given one ignoring
            /// case, so "Name" finds key "name"; returns null when none matches. Properties must be
            /// non-null.
            /// </summary>
            [JsonIgnore]
            public string this[string key] => Properties.FirstOrDefault(f => f.Property.Key
                .Equals(key, StringComparison.OrdinalIgnoreCase))?.Property.Value;
        }
    }
}
