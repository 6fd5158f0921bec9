/*
 * Maps one JSON page from the cdr endpoint as GetCdrList reads it: a dictionary of entries, the
 * paging counters, per-type call totals and a reference to the next page. Each entry reuses
 * PhoneCallViewDto for its call views.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Device.FenreRix.Client.DTO
{
    public class ListCdrDto
    {
        /// <summary>
        /// Keyed by the JSON object's property names rather than held in a list; a missing "entry"
        /// leaves this null.
        /// </summary>
        [JsonProperty("entry")]
        public Dictionary<string, EntryDto> Entry { get; set; }

        [JsonProperty("startIndex")]
        public long StartIndex { get; set; }

        [JsonProperty("totalResults")]
        public long TotalResults { get; set; }

        [JsonProperty("itemsPerPage")]
        public long ItemsPerPage { get; set; }

        [JsonProperty("filtered")]
        public bool Filtered { get; set; }

        [JsonProperty("sorted")]
        public bool Sorted { get; set; }

        [JsonProperty("phoneCallStat")]
        public PhoneCallStatDto[] PhoneCallStat { get; set; }

        [JsonProperty("paging")]
        public PagingDto Paging { get; set; }

        public class PhoneCallStatDto
        {
            [JsonProperty("type")]
            public long Type { get; set; }

            [JsonProperty("total")]
            public long Total { get; set; }

            [JsonProperty("unanswered")]
            public long Unanswered { get; set; }

            [JsonProperty("busy")]
            public long Busy { get; set; }

            [JsonProperty("failed")]
            public long Failed { get; set; }

            [JsonProperty("unknown")]
            public long Unknown { get; set; }

            [JsonProperty("unallowed")]
            public long Unallowed { get; set; }
            
            /// <summary>
            /// Kept as text while the sibling counters are long, so callers must parse it before
            /// doing arithmetic.
            /// </summary>
            [JsonProperty("answered")]
            public string Answered { get; set; }
        }

        public class PagingDto
        {
            /// <summary>
            /// Holds the server's reference to the following page, or null when the field is
            /// absent.
            /// </summary>
            [JsonProperty("next")]
            public string Next { get; set; }
        }

        public class EntryDto
        {
            [JsonProperty("id")]
            public string Id { get; set; }

            /// <summary>
            /// Parsed straight into a DateTime, whereas PhoneCallsDto keeps Published as a string;
            /// a value Newtonsoft cannot read as a date fails deserialization of the whole
            /// response.
            /// </summary>
            [JsonProperty("published")]
            public DateTime Published { get; set; }

            [JsonProperty("ownerId")]
            public string OwnerId { get; set; }

            [JsonProperty("ownerName")]
            public string OwnerName { get; set; }

            [JsonProperty("phoneCallView")]
            public PhoneCallViewDto[] PhoneCallView { get; set; }
        }
    }
}
