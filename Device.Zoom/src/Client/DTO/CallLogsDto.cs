/*
 * Holds one page of phone call logs as returned by ZoomClient.GetUserCallLogs. Newtonsoft maps
 * each snake_case JSON key onto a property through JsonProperty. The paging fields come from
 * PaginationDto, and the page adds the reported time window and an array of nested CallLogDto
 * entries.
 */
using System;
using Newtonsoft.Json;

namespace Device.Zoom.Client.DTO
{
    public partial class CallLogsDto : PaginationDto
    {
        /// <summary>
        /// From and To are not nullable, so a response without these keys leaves them at
        /// default(DateTimeOffset).
        /// </summary>
        [JsonProperty("from")]
        public DateTimeOffset From { get; set; }

        [JsonProperty("to")]
        public DateTimeOffset To { get; set; }
        
        /// <summary>
        /// Stays null when the response has no call_logs key, so check it before iterating.
        /// </summary>
        [JsonProperty("call_logs")]
        public CallLogDto[] CallLogs { get; set; }
        
        public partial class CallLogDto
        {
            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("call_type")]
            public string CallType { get; set; }

            [JsonProperty("caller_number")]
            public string CallerNumber { get; set; }

            [JsonProperty("caller_number_type")]
            public string CallerNumberType { get; set; }

            [JsonProperty("caller_name")]
            public string CallerName { get; set; }

            [JsonProperty("callee_number")]
            public string CalleeNumber { get; set; }

            [JsonProperty("callee_number_type")]
            public int CalleeNumberType { get; set; }

            [JsonProperty("callee_name")]
            public string CalleeName { get; set; }

            [JsonProperty("direction")]
            public string Direction { get; set; }

            [JsonProperty("duration")]
            public long Duration { get; set; }

            [JsonProperty("result")]
            public string Result { get; set; }

            [JsonProperty("date_time")]
            public DateTimeOffset DateTime { get; set; }
        }
    }
}
