/*
 * Maps the communication log reply. The items sit three levels down: communicationLog, then
 * historyItems, then historyItem[]. Each item has its type, remote party, seen flag, start time
 * and duration. Any missing level deserializes as null, so callers walking the chain must check
 * each step.
 */
namespace Device.Telepo.Client.RestDTO
{
    using System;
    using Newtonsoft.Json;

    public class CommunicationLogDto
    {
        [JsonProperty("communicationLog")]
        public CommunicationLogDto1 CommunicationLog { get; set; }

        public class HistoryItemsDto
        {
            [JsonProperty("historyItem")]
            public HistoryItemDto[] HistoryItem { get; set; }
        }

        /// <summary>
        /// The other party of a history item. Any field may be null when the server leaves it out.
        /// </summary>
        public class RemotePartyDto
        {
            [JsonProperty("displayName")]
            public string DisplayName { get; set; }

            [JsonProperty("number")]
            public string Number { get; set; }

            [JsonProperty("contactId")]
            public string ContactId { get; set; }
        }

        public class HistoryItemDto
        {
            [JsonProperty("itemId")]
            public string ItemId { get; set; }

            [JsonProperty("itemType")]
            public string ItemType { get; set; }

            [JsonProperty("remoteParty")]
            public RemotePartyDto RemoteParty { get; set; }

            [JsonProperty("isSeen")]
            public bool IsSeen { get; set; }

            /// <summary>
            /// Read as DateTime, while GeneratedAt below is read as DateTimeOffset, so the two
            /// timestamps carry offset information differently.
            /// </summary>
            [JsonProperty("startTime")]
            public DateTime StartTime { get; set; }

            /// <summary>
            /// Read as a plain int, with no unit conversion applied here.
            /// </summary>
            [JsonProperty("duration")]
            public int Duration { get; set; }
        }

        public class CommunicationLogDto1
        {
            /// <summary>
            /// A server flag passed through as is. The client does not act on it.
            /// </summary>
            [JsonProperty("flushCache")]
            public bool FlushCache { get; set; }

            [JsonProperty("generatedAt")]
            public DateTimeOffset GeneratedAt { get; set; }

            [JsonProperty("hintCount")]
            public long HintCount { get; set; }

            [JsonProperty("historyItems")]
            public HistoryItemsDto HistoryItems { get; set; }
        }
    }
}
