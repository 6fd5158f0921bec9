/*
 * Maps a page of custom ticket statuses from snake_case JSON. Each status carries agent and
 * end-user labels and descriptions in both rendered and raw forms.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;


namespace CrmAddin.Zendesk.Api
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class CustomStatus
    {
        public string Url { get; set; }

        public ulong Id { get; set; }
        /// <summary>
        /// The state of the ticket associated with this custom status.
        /// </summary>
        public string StatusCategory { get; set; }

        public string AgentLabel { get; set; }

        public string RawAgentLabel { get; set; }

        public string EndUserLabel { get; set; }

        public string RawEndUserLabel { get; set; }

        public string Description { get; set; }

        public string RawDescription { get; set; }

        public string EndUserDescription { get; set; }

        public string RawEndUserDescription { get; set; }

        public bool Active { get; set; }

        public bool Default { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// ToString returns the agent label, or an empty string rather than null when the label is
        /// missing.
        /// </summary>
        public override string ToString() => AgentLabel ?? "";

        /// <summary>
        /// A single shared placeholder status with a blank label and Default set, so any change
        /// made to it is seen by every caller.
        /// </summary>
        internal static CustomStatus Empty { get; } = new CustomStatus { AgentLabel = "", Default = true };
    }

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class CustomStatusesResult
    {
        public CustomStatus[] CustomStatuses { get; set; }

        public string NextPage { get; set; }

        public string PreviousPage { get; set; }

        public long Count { get; set; }
    }
}
