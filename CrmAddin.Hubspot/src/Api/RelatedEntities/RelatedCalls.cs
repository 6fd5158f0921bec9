/*
 * Describes HubSpot call engagements as activity records: fetches the listed call properties,
 * titles each with hs_call_title and derives the description from hs_call_body through HtmlHelper.
 * Dates use the inherited hs_timestamp.
 */
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json.Linq;
using CrmAddin.Common;

namespace CrmAddin.Hubspot.Api.RelatedEntities
{
	internal class RelatedCalls : HubspotRelatedEngagement
	{
		internal RelatedCalls(HubspotAddin addin)
			: base(addin)
		{ }

		internal override string ObjectTypeId => "0-48";

		internal override string ObjectName => "calls";

		internal override string Plural => "Calls";

		internal override string Singular => "Call";

		internal override RelatedDataKind Kind => RelatedDataKind.Activity;

		internal override RelatedProperty[] Properties => new[]
		{
			new RelatedProperty("hs_call_body", "Body"),
			new RelatedProperty("hs_call_title", "Title"),
			new RelatedProperty("hs_timestamp", "Date/Time"),
			new RelatedProperty("hs_call_duration", "Duration (s)"),
			new RelatedProperty("hs_call_from_number", "From"),
			new RelatedProperty("hs_call_to_number", "To"),
			new RelatedProperty("hs_call_recording_url", "Recording url"),
			new RelatedProperty("hs_call_status", "Status"),
		};

		/// <summary>
		/// A missing hs_call_title gives null, so the base record uses "Call" instead.
		/// </summary>
		internal override string GetTitle(JObject properties) =>
			(string)properties["hs_call_title"];

		/// <summary>
		/// The Try result is not checked; the out text is returned as the description either way.
		/// </summary>
		internal override string GetDescription(JObject properties)
		{
			HtmlHelper.TryGetTextFromHtml((string)properties["hs_call_body"], out var text);
			return text;
		}
	}
}
