/*
 * Request item for adding a subscription: an id, a type and the entity being watched, serialized
 * with Json.NET names.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Linq;

namespace Device.Goto.Client.DTO
{
    public class AddSubscriptionDto
    {
        [Newtonsoft.Json.JsonProperty("id")] public string Id { get; set; }

        [Newtonsoft.Json.JsonProperty("type")] public string Type { get; set; }

        [Newtonsoft.Json.JsonProperty("entity")]
        public EntityDto Entity { get; set; }
    }
}
