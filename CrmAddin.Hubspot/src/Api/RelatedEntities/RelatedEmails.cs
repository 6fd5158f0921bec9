/*
 * Describes HubSpot email engagements as activity records, requesting subject, body text,
 * direction, status and addresses. The subject becomes the title and hs_email_text becomes the
 * description, taken as-is rather than through HtmlHelper. Dates come from the inherited
 * hs_timestamp.
 */
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Hubspot.Api.RelatedEntities
{
	internal class RelatedEmails : HubspotRelatedEngagement
	{
		internal RelatedEmails(HubspotAddin addin)
			: base(addin)
		{ }

		internal override string ObjectTypeId => "0-49";

		internal override string ObjectName => "emails";

		internal override string Plural => "Emails";

		internal override string Singular => "Email";

		internal override RelatedDataKind Kind => RelatedDataKind.Activity;

		internal override RelatedProperty[] Properties => new[]
		{
			new RelatedProperty("hs_timestamp", "Date/Time"),
			new RelatedProperty("hs_email_subject", "Subject"),
			new RelatedProperty("hs_email_text", "Text"),
			new RelatedProperty("hs_email_direction", "Direction"),
			new RelatedProperty("hs_email_status", "Status"),
			new RelatedProperty("hs_email_sender_email", "From Address"),
			new RelatedProperty("hs_email_to_email", "To Address"),
		};

		/// <summary>
		/// An email with no subject falls back to the title "Email".
		/// </summary>
		internal override string GetTitle(JObject properties) =>
			(string)properties["hs_email_subject"];

		internal override string GetDescription(JObject properties) =>
			(string)properties["hs_email_text"];
	}
}
