/*
 * Maps a list of a user's call activity records: UserActivitiesDto wraps an items array of
 * UserActivityDto. Its Caller and Callee both use CallContact from the WsDTO namespace.
 */
using System;
using System.Collections.Generic;
using Device.Goto.Client.Utils;
using Device.Goto.Client.WsDTO;
using Newtonsoft.Json;
using IXRIRIX.Common.Extentions;
using IXRIRIX.Common;

namespace Device.Goto.Client.DTO
{
    public class UserActivitiesDto
    {
        [JsonProperty("items")]
        public UserActivityDto[] Items { get; set; }
    }

    public class UserActivityDto
    {
        /// <summary>
        /// Nullable, unlike StartTime and EndTime, so a null or missing answerTime reads as null
        /// instead of failing. A JSON null in either of the other two times would throw under
        /// default settings.
        /// </summary>
        [JsonProperty("answerTime")]
        public DateTimeOffset? AnswerTime { get; set; }

        [JsonProperty("endTime")]
        public DateTimeOffset EndTime { get; set; }

        [JsonProperty("startTime")]
        public DateTimeOffset StartTime { get; set; }

        [JsonProperty("direction")]
        public string Direction { get; set; }

        [JsonProperty("disposition")]
        public long Disposition { get; set; }

        /// <summary>
        /// Taken as sent; it is not computed from StartTime and EndTime here, so the two may
        /// differ.
        /// </summary>
        [JsonProperty("duration")]
        public long Duration { get; set; }

        [JsonProperty("caller")]
        public CallContact Caller { get; set; }

        [JsonProperty("callee")]
        public CallContact Callee { get; set; }

        [JsonProperty("legId")]
        public string LegId { get; set; }

        [JsonProperty("recordingIds")]
        public string[] RecordingIds { get; set; }

        [JsonProperty("queue")]
        public object Queue { get; set; }
    }
}
