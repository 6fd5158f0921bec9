/*
 * Maps the presence list that GetPresence fetches. Each entry pairs an extension and a numeric
 * status with its registrations, and each registration carries an expiry and an agent string.
 */
using System;
using Newtonsoft.Json;

namespace Device.FenreRix.Client.DTO
{
    public class PresenceDto
    {
        /// <summary>
        /// FenreRixProvider reads only Entry[0].Extension, so an empty array throws
        /// IndexOutOfRangeException there, and a missing field leaves null, which throws
        /// NullReferenceException.
        /// </summary>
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

        public class RegistrationDto
        {
            [JsonProperty("registration")]
            public long Registration { get; set; }

            /// <summary>
            /// DateTimeOffset keeps whatever offset the server sends.
            /// </summary>
            [JsonProperty("expire")]
            public DateTimeOffset Expire { get; set; }

            [JsonProperty("agent")]
            public string Agent { get; set; }
        }

        public class EntryDto
        {
            [JsonProperty("registration")]
            public RegistrationDto[] Registration { get; set; }

            [JsonProperty("status")]
            public long Status { get; set; }

            [JsonProperty("extension")]
            public string Extension { get; set; }
        }
    }
}
