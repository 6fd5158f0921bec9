/*
 * Deserialization shapes for a call history response. CallHistoriesDto wraps the `items` array,
 * and each CallHistoryDto describes one call leg: its times, direction, duration, the caller and
 * callee, recording ids, hangup cause and owner number. Caller and callee reuse the CallContact
 * type from the websocket event shapes, so both sources share one name-and-number format.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Linq;

namespace Device.Goto.Client.DTO
{
    public class CallHistoriesDto
    {
        [Newtonsoft.Json.JsonProperty("items")] public CallHistoryDto[] Items { get; set; }
    }

    public class CallHistoryDto
    {
        [Newtonsoft.Json.JsonProperty("originatorId")]
        public string OriginatorId { get; set; }

        /// <summary>
        /// Nullable, so a null or missing answer time deserializes without error; StartTime is not
        /// nullable and falls back to its default when absent.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("answerTime")]
        public DateTimeOffset? AnswerTime { get; set; }

        [Newtonsoft.Json.JsonProperty("startTime")]
        public DateTimeOffset StartTime { get; set; }

        [Newtonsoft.Json.JsonProperty("direction")]
        public string Direction { get; set; }

        [Newtonsoft.Json.JsonProperty("duration")]
        public long Duration { get; set; }

        [Newtonsoft.Json.JsonProperty("caller")]
        public global::Device.Goto.Client.WsDTO.CallContact Caller { get; set; }

        [Newtonsoft.Json.JsonProperty("callee")]
        public global::Device.Goto.Client.WsDTO.CallContact Callee { get; set; }

        [Newtonsoft.Json.JsonProperty("legId")]
        public string LegId { get; set; }

        [Newtonsoft.Json.JsonProperty("recordingIds")]
        public string[] RecordingIds { get; set; }

        [Newtonsoft.Json.JsonProperty("hangupCause")]
        public string HangupCause { get; set; }

        [Newtonsoft.Json.JsonProperty("ownerPhoneNumber")]
        public string OwnerPhoneNumber { get; set; }
    }
}
