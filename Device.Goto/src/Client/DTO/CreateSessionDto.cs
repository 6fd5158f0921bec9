/*
 * Reply to session creation: the session's own URI, the websocket address as a plain string, and
 * the subscriptions URI.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Linq;

namespace Device.Goto.Client.DTO
{
    public class CreateSessionDto
    {
        [Newtonsoft.Json.JsonProperty("self")] public Uri Self { get; set; }

        [Newtonsoft.Json.JsonProperty("ws")] public string Ws { get; set; }

        [Newtonsoft.Json.JsonProperty("subscriptions")]
        public Uri Subscriptions { get; set; }
    }
}
