/*
 * Deserialization shapes for realtime websocket events. CallEventDto carries the event type, the
 * subscription id, the entity id, old and new ids, and a nested CallData payload. CallData
 * describes a call leg: caller and callee, direction, state, originator details and recordings.
 * CallContact is a plain name-and-number pair, and CallHistoryDto reuses it as well. Every field
 * maps to its JSON name through Json.NET attributes. Fields missing from a message keep their
 * defaults rather than causing an error, so handlers must expect null strings and a zero Created
 * value.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Linq;

namespace Device.Goto.Client.WsDTO
{
    public class CallEventDto
    {
        [Newtonsoft.Json.JsonProperty("type")] public string Type { get; set; }

        [Newtonsoft.Json.JsonProperty("subId")]
        public string SubId { get; set; }

        [Newtonsoft.Json.JsonProperty("entityId")]
        public string EntityId { get; set; }

        [Newtonsoft.Json.JsonProperty("oldId")]
        public string OldId { get; set; }

        [Newtonsoft.Json.JsonProperty("newId")]
        public string NewId { get; set; }

        [Newtonsoft.Json.JsonProperty("data")] public CallData Data { get; set; }
    }

    public class CallData
    {
        [Newtonsoft.Json.JsonProperty("legId")]
        public string LegId { get; set; }

        /// <summary>
        /// Kept as the raw integer from the message, with no conversion to a time type.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("created")]
        public long Created { get; set; }

        [Newtonsoft.Json.JsonProperty("participant")]
        public string Participant { get; set; }

        [Newtonsoft.Json.JsonProperty("callee")]
        public CallContact Callee { get; set; }

        [Newtonsoft.Json.JsonProperty("caller")]
        public CallContact Caller { get; set; }

        [Newtonsoft.Json.JsonProperty("direction")]
        public string Direction { get; set; }

        [Newtonsoft.Json.JsonProperty("state")]
        public string State { get; set; }

        [Newtonsoft.Json.JsonProperty("ani")] public string Ani { get; set; }

        /// <summary>
        /// Elements have no declared type, so Json.NET leaves them as JSON tokens rather than typed
        /// objects.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("recordings")]
        public object[] Recordings { get; set; }

        [Newtonsoft.Json.JsonProperty("isClickToCall")]
        public bool IsClickToCall { get; set; }

        [Newtonsoft.Json.JsonProperty("originatorId")]
        public string OriginatorId { get; set; }

        [Newtonsoft.Json.JsonProperty("originatorOrganizationId")]
        public string OriginatorOrganizationId { get; set; }
    }

    public class CallContact
    {
        [Newtonsoft.Json.JsonProperty("name")] public string Name { get; set; }

        [Newtonsoft.Json.JsonProperty("number")]
        public string Number { get; set; }
    }
}
