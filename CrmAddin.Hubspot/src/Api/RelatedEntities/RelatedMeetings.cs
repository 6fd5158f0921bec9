/*
 * Describes HubSpot meeting engagements as activity records, requesting title, body, notes,
 * location, start and end times and outcome. The title is hs_meeting_title and the description is
 * what HtmlHelper.TryGetTextFromHtml yields from hs_meeting_body. Record dates and date filters
 * use the inherited hs_timestamp rather than the start time.
 */
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json.Linq;
using CrmAddin.Common;

namespace CrmAddin.Hubspot.Api.RelatedEntities
{
	internal class RelatedMeetings : HubspotRelatedEngagement
	{
		internal RelatedMeetings(HubspotAddin addin)
			: base(addin)
		{ }

		internal override string ObjectTypeId => "0-47";

		internal override string ObjectName => "meetings";

		internal override string Plural => "Meetings";

		internal override string Singular => "Meeting";

		internal override RelatedDataKind Kind => RelatedDataKind.Activity;

		internal override RelatedProperty[] Properties => new[]
		{
			new RelatedProperty("hs_timestamp", "Date/time"),
			new RelatedProperty("hs_meeting_title", "Title"),
			new RelatedProperty("hs_meeting_body", "Body"),
			new RelatedProperty("hs_internal_meeting_notes", "Internal Meeting Notes"),
			new RelatedProperty("hs_meeting_external_URL", "External URL"),
			new RelatedProperty("hs_meeting_location", "Location"),
			new RelatedProperty("hs_meeting_start_time", "Start"),
			new RelatedProperty("hs_meeting_end_time", "End"),
			new RelatedProperty("hs_meeting_outcome", "Outcome"),
		};

		internal override string GetTitle(JObject properties) =>
			(string)properties["hs_meeting_title"];

		/// <summary>
		/// The helper's return value is not checked; its out text is returned as the description
		/// either way.
		/// </summary>
		internal override string GetDescription(JObject properties)
		{
			HtmlHelper.TryGetTextFromHtml((string)properties["hs_meeting_body"], out var text);
			return text;
		}
	}
}
