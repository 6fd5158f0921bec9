/*
 * Ticket pipelines and their stages, read from JSON with camelCase names; GetStage finds a stage
 * of a pipeline by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Hubspot.Api
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class TicketPipeline
    {
        public string Label { get; set; }
        public int DisplayOrder { get; set; }
        public string Id { get; set; }
        public IReadOnlyList<TicketPipelineStage> Stages { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
        public bool Archived { get; set; }

        /// <summary>
        /// A linear search by exact, case-sensitive Id: a null Stages list is treated as empty, and
        /// null is returned when no stage matches, so callers must check for it.
        /// </summary>
        internal TicketPipelineStage GetStage(string id)
        {
            foreach (TicketPipelineStage stage in Stages ?? Enumerable.Empty<TicketPipelineStage>())
            {
                if (stage.Id == id)
                {
                    return stage;
                }
            }

            return null;
        }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]

    public class TicketPipelineStage
    {
        public string Label { get; set; }
        public int DisplayOrder { get; set; }
        public TicketPipelineStageMetadata Metadata { get; set; }
        public string Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
        public bool Archived { get; set; } 
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class TicketPipelineStageMetadata
    {
        public string TicketState { get; set; }
        /// <summary>
        /// IsClosed is typed as a string, so callers compare text rather than test a bool.
        /// </summary>
        public string IsClosed { get; set; }
    }
}
