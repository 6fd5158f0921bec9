/*
 * Describes a call log push event. The generic EventDto envelope carries an ObjectDto payload,
 * which holds the user id and an array of call log entries. This CallLogDto repeats most fields of
 * the REST call log and adds path, recording and voicemail flags, call id and end time.
 */
using System;
using Newtonsoft.Json;

namespace Device.Zoom.Client.WsDTO
{
    public class CallLogEventDto : EventDto<CallLogEventDto.ObjectDto>
    {
        public class ObjectDto
        {
            /// <summary>
            /// Stays null when the payload has no call_logs key.
            /// </summary>
            [JsonProperty("call_logs")] public CallLogDto[] CallLogs { get; set; }

            [JsonProperty("user_id")] public string UserId { get; set; }
        }

        public class CallLogDto
        {
            [JsonProperty("id")] public String Id { get; set; }

            [JsonProperty("call_type")] public String CallType { get; set; }

            [JsonProperty("caller_number")] public String CallerNumber { get; set; }

            [JsonProperty("caller_number_type")] public String CallerNumberType { get; set; }

            [JsonProperty("caller_name")] public String CallerName { get; set; }

            [JsonProperty("callee_number")] public String CalleeNumber { get; set; }

            /// <summary>
            /// Read as an integer, while CallerNumberType is kept as a string.
            /// </summary>
            [JsonProperty("callee_number_type")] public Int32 CalleeNumberType { get; set; }

            [JsonProperty("direction")] public String Direction { get; set; }

            [JsonProperty("duration")] public Int64 Duration { get; set; }

            [JsonProperty("result")] public String Result { get; set; }

            /// <summary>
            /// DateTime and CallEndTime are not nullable, so a missing key leaves
            /// default(DateTimeOffset).
            /// </summary>
            [JsonProperty("date_time")] public DateTimeOffset DateTime { get; set; }

            [JsonProperty("path")] public String Path { get; set; }

            /// <summary>
            /// HasRecording and HasVoicemail read as false when absent.
            /// </summary>
            [JsonProperty("has_recording")] public Boolean HasRecording { get; set; }

            [JsonProperty("has_voicemail")] public Boolean HasVoicemail { get; set; }

            [JsonProperty("call_id")] public String CallId { get; set; }

            [JsonProperty("call_end_time")] public DateTimeOffset CallEndTime { get; set; }
        }
    }
}
