/*
 * Describes HubSpot deals for the shared related-entity base: the object type id and names, the
 * properties to request with their display labels, and how a record's property JSON yields its
 * title, description and date.
 */
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Hubspot.Api.RelatedEntities
{
	/// <summary>
	/// Deal records dated by creation date.
	/// </summary>
	internal class RelatedDeals : HubspotRelatedEntity
	{
		internal RelatedDeals(HubspotAddin addin)
			: base(addin)
		{ }

		internal override string ObjectTypeId => "0-3";

		internal override string ObjectName => "deals";

		internal override string Plural => "Deals";

		internal override string Singular => "Deal";

		internal override RelatedDataKind Kind => RelatedDataKind.Child;

		/// <summary>
		/// This list includes "createdate", the field DateFieldName names, so the date field is
		/// among the requested properties.
		/// </summary>
		internal override RelatedProperty[] Properties => new[]
		{
			new RelatedProperty("amount", "Amount"),
			new RelatedProperty("dealname", "Name"),
			new RelatedProperty("createdate", "Created"),
			new RelatedProperty("closedate", "Closed"),
			new RelatedProperty("dealstage", "Stage"),
			new RelatedProperty("hs_lastmodifieddate", "Last Modified"),
			new RelatedProperty("pipeline", "Pipeline"),
		};

		internal override string DateFieldName => "createdate";

		/// <summary>
		/// A deal without a "dealname" property gets a null title.
		/// </summary>
		internal override string GetTitle(JObject properties) =>
			(string)properties["dealname"];

		/// <summary>
		/// Always returns text, e.g. "Renewal: 5000"; with no amount it ends in ": ".
		/// </summary>
		internal override string GetDescription(JObject properties) =>
			$"{properties["dealname"]}: {properties["amount"]}";
	}
}
