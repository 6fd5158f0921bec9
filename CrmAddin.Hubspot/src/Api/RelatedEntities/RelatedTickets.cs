/*
 * Describes associated HubSpot tickets as child records and shows pipeline and stage labels in
 * place of their ids. The constructor indexes the supplied pipelines by id. GetFieldValue, reached
 * through the base GetFields, looks up each ticket's pipeline there and keeps the raw value
 * whenever the pipeline, label or stage is missing.
 */
using CrmAddin.Hubspot.Api.Types;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Hubspot.Api.RelatedEntities
{
	internal class RelatedTickets : HubspotRelatedEntity
	{
		private readonly IReadOnlyDictionary<string, TicketPipeline> _pipelines;

		internal RelatedTickets(HubspotAddin addin, IList<TicketPipeline> pipelines)
			: base(addin)
		{
			// Duplicate pipeline ids make ToDictionary throw. This runs after the base
			// constructor, so overrides called there cannot read this map.
			_pipelines = pipelines.ToDictionary(p => p.Id, p => p);
		}

		internal override string ObjectTypeId => "0-5";

		internal override string ObjectName => "tickets";

		internal override string Plural => "Tickets";

		internal override string Singular => "Ticket";

		internal override RelatedDataKind Kind => RelatedDataKind.Child;

		internal override RelatedProperty[] Properties => new[]
		{
			new RelatedProperty("hs_createdate", "Created"),
			new RelatedProperty("subject", "Subject"),
			new RelatedProperty("content", "Content"),
			new RelatedProperty("hs_lastmodifieddate", "Last Modified"),
			new RelatedProperty("hs_pipeline", "Pipeline"),
			new RelatedProperty("hs_pipeline_stage", "Status"),
			new RelatedProperty("hs_ticket_category", "Category"),
			new RelatedProperty("hs_ticket_priority", "Priority"),
			new RelatedProperty("hs_resolution", "Resolution"),
		};

		internal override string DateFieldName => "createdate";

		internal override string GetTitle(JObject properties) =>
			(string)properties["subject"];

		internal override string GetDescription(JObject properties) =>
			(string)properties["content"];

		/// <summary>
		/// For hs_pipeline "p1" whose pipeline has Label "Support", the Pipeline field reads
		/// "Support"; an unknown id leaves "p1". A stage id is translated only through its ticket's
		/// known pipeline, and it stays raw if GetStage finds nothing.
		/// </summary>
		internal override object GetFieldValue(string apiName, JObject properties)
		{
			var result = base.GetFieldValue(apiName, properties);

			if ("hs_pipeline" == apiName || "hs_pipeline_stage" == apiName)
			{
				var pipelineId = (string)properties["hs_pipeline"];
				if (pipelineId != null && _pipelines.TryGetValue(pipelineId, out var pipeline))
				{
					if ("hs_pipeline" == apiName)
					{
						result = pipeline.Label ?? result;
					}
					else
					{
						var stageId = (string)properties["hs_pipeline_stage"];
						if (stageId != null)
						{
							result = pipeline.GetStage(stageId)?.Label ?? result;
						}
					}
				}
			}

			return result;
		}
	}
}
