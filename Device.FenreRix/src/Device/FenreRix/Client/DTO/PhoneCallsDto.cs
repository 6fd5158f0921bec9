/*
 * Maps the call list that GetSelfPhoneCalls fetches, with the same paging counters as the other
 * list payloads. Unlike ListCdrDto, its entries arrive as a plain array and Published stays raw
 * text, so no date parsing happens here.
 */
using Newtonsoft.Json;

namespace Device.FenreRix.Client.DTO
{
    public class PhoneCallsDto
    {
        [JsonProperty("entry")]
        public EntryDto[] Entry { get; set; }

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

        public class EntryDto
        {
            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("extension")]
            public string Extension { get; set; }

            [JsonProperty("ownerId")]
            public string OwnerId { get; set; }

            [JsonProperty("ownerName")]
            public string OwnerName { get; set; }

            [JsonProperty("answered")]
            public string Answered { get; set; }

            /// <summary>
            /// Left as the server's raw text; callers must parse it themselves.
            /// </summary>
            [JsonProperty("published")]
            public string Published { get; set; }

            [JsonProperty("phoneCallView")]
            public PhoneCallViewDto[] PhoneCallView { get; set; }
        }
    }
}
