/*
 * Pipeline and stage shapes for tickets, read with camelCase names. A pipeline holds its stages,
 * and GetStage picks one out by id. Each stage carries metadata whose fields stay as the strings
 * received.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.Hubspot.Api.Types
{
	// https://developers.hubspot.com/beta-docs/guides/api/crm/tickets#retrieve-pipelines
	[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
	public class TicketPipeline
	{
		public string Label { get; set; }
		public int DisplayOrder { get; set; }
		public string Id { get; set; }
		public IReadOnlyList<TicketPipelineStage>? Stages { get; set; }
		public DateTime CreatedAt { get; set; }
		public DateTime UpdatedAt { get; set; }
		public bool Archived { get; set; }

		/// <summary>
		/// Walks the stages in list order and returns the first whose Id equals id by ordinal
		/// string comparison. Null Stages or no match returns null, so callers must handle a
		/// missing stage.
		/// </summary>
		internal TicketPipelineStage? GetStage(string id)
		{
			var stages = Stages ?? Enumerable.Empty<TicketPipelineStage>();
			foreach (var stage in stages)
			{
				if (stage.Id == id)
				{
					return stage;
				}
			}
			return null;
		}
	}

	// https://developers.hubspot.com/beta-docs/guides/api/crm/tickets#retrieve-pipelines
	[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
	public class TicketPipelineStage
	{
		public string? Label { get; set; }
		public int DisplayOrder { get; set; }
		public TicketPipelineStageMetadata? Metadata { get; set; }
		public string? Id { get; set; }
		public DateTime CreatedAt { get; set; }
		public DateTime UpdatedAt { get; set; }
		public bool Archived { get; set; }
	}

	// https://developers.hubspot.com/beta-docs/guides/api/crm/tickets#pipeline-stage-details
	[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
	public class TicketPipelineStageMetadata
	{
		public string TicketState { get; set; }
		/// <summary>
		/// Kept as a string, not a bool, so callers compare its text.
		/// </summary>
		public string IsClosed { get; set; }
	}
}
