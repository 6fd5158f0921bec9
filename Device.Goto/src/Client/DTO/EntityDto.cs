/*
 * Target of a subscription: the entity id, its type string and the account it belongs to, as JSON
 * fields.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Linq;

namespace Device.Goto.Client.DTO
{
    public class EntityDto
    {
        [Newtonsoft.Json.JsonProperty("id")] public string Id { get; set; }

        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }

        [Newtonsoft.Json.JsonProperty("account")]
        public string Account { get; set; }
    }
}
