/*
 * Describes HubSpot task engagements as activity records with subject, body, status and priority.
 * The subject is the title, and the description is what HtmlHelper.TryGetTextFromHtml yields from
 * hs_task_body.
 */
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json.Linq;
using CrmAddin.Common;

namespace CrmAddin.Hubspot.Api.RelatedEntities
{
	internal class RelatedTasks : HubspotRelatedEngagement
	{
		internal RelatedTasks(HubspotAddin addin)
			: base(addin)
		{ }

		internal override string ObjectTypeId => "0-27";

		internal override string ObjectName => "tasks";

		internal override string Plural => "Tasks";

		internal override string Singular => "Task";

		internal override RelatedDataKind Kind => RelatedDataKind.Activity;

		internal override RelatedProperty[] Properties => new[]
		{
			new RelatedProperty("hs_timestamp", "Date/time"),
			new RelatedProperty("hs_task_subject", "Subject"),
			new RelatedProperty("hs_task_body", "Body"),
			new RelatedProperty("hs_task_status", "Status"),
			new RelatedProperty("hs_task_priority", "Priority"),
		};

		/// <summary>
		/// A task with no subject gets the title "Task" from the base fallback.
		/// </summary>
		internal override string GetTitle(JObject properties) =>
			(string)properties["hs_task_subject"];

		/// <summary>
		/// The helper's result flag is ignored; text is returned as is.
		/// </summary>
		internal override string GetDescription(JObject properties)
		{
			HtmlHelper.TryGetTextFromHtml((string)properties["hs_task_body"], out var text);
			return text;
		}
	}
}
