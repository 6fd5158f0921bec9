/*
 * Describes associated HubSpot leads as child records, requesting name, label, type, pipeline and
 * date properties. It uses hs_createdate for date filtering and record dates.
 */
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Hubspot.Api.RelatedEntities
{
	internal class RelatedLeads : HubspotRelatedEntity
	{
		internal RelatedLeads(HubspotAddin addin)
			: base(addin)
		{ }

		internal override string ObjectTypeId => "0-136";

		internal override string ObjectName => "leads";

		internal override string Plural => "Leads";

		internal override string Singular => "Lead";

		internal override RelatedDataKind Kind => RelatedDataKind.Child;

		internal override RelatedProperty[] Properties => new[]
		{
			new RelatedProperty("hs_createdate", "Created"),
			new RelatedProperty("hs_last_activity_date", "Last Activity Date"),
			new RelatedProperty("hs_lead_name", "Name"),
			new RelatedProperty("hs_lead_name_calculated", "Name (calculated)"),
			new RelatedProperty("hs_lead_label", "Label"),
			new RelatedProperty("hs_lead_type", "Type"),
			new RelatedProperty("hs_pipeline", "Pipeline"),
			new RelatedProperty("hs_pipeline_stage", "Pipeline Stage"),
		};

		internal override string DateFieldName => "hs_createdate";

		/// <summary>
		/// Only hs_lead_name is used here; hs_lead_name_calculated appears as a field but never as
		/// the title.
		/// </summary>
		internal override string GetTitle(JObject properties) =>
			(string)properties["hs_lead_name"];

		/// <summary>
		/// Null operands concatenate as empty text, so the result is never null. Label "X" without
		/// a type gives "X ", and neither gives a single space.
		/// </summary>
		internal override string GetDescription(JObject properties) =>
			(string)properties["hs_lead_label"] + " " + (string)properties["hs_lead_type"];
	}
}
