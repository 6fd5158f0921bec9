/*
 * Describes HubSpot notes as child records with only a timestamp and a body. The description comes
 * from HtmlHelper.TryGetTextFromHtml applied to hs_note_body.
 */
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json.Linq;
using CrmAddin.Common;

namespace CrmAddin.Hubspot.Api.RelatedEntities
{
	internal class RelatedNotes : HubspotRelatedEngagement
	{
		internal RelatedNotes(HubspotAddin addin)
			: base(addin)
		{ }

		internal override string ObjectTypeId => "0-46";

		internal override string ObjectName => "notes";

		internal override string Plural => "Notes";

		internal override string Singular => "Note";

		internal override RelatedDataKind Kind => RelatedDataKind.Child;

		internal override RelatedProperty[] Properties => new[]
		{
			new RelatedProperty("hs_timestamp", "Date/time"),
			new RelatedProperty("hs_note_body", "Body"),
		};

		/// <summary>
		/// Always "Note", so the base Singular fallback for a null title is never reached.
		/// </summary>
		internal override string GetTitle(JObject properties) =>
			"Note";

		/// <summary>
		/// The out text is returned whatever the helper's result.
		/// </summary>
		internal override string GetDescription(JObject properties)
		{
			HtmlHelper.TryGetTextFromHtml((string)properties["hs_note_body"], out var text);
			return text;
		}
	}
}
