/*
 * Describes associated HubSpot companies as child records, requesting address, contact and date
 * properties. The title is the name and the description is the description property. Date
 * filtering and record dates use createdate rather than the inherited hs_timestamp.
 */
using System;
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Hubspot.Api.RelatedEntities
{
	internal class RelatedCompanies : HubspotRelatedEntity
	{
		internal RelatedCompanies(HubspotAddin addin)
			: base(addin)
		{ }

		internal override string ObjectTypeId => "0-2";

		internal override string ObjectName => "companies";

		internal override string Plural => "Companies";

		internal override string Singular => "Company";

		internal override RelatedDataKind Kind => RelatedDataKind.Child;

		internal override RelatedProperty[] Properties => new[]
		{
			new RelatedProperty("createdate", "Created"),
			new RelatedProperty("name", "Name"),
			new RelatedProperty("description", "Description"),
			new RelatedProperty("hs_lastmodifieddate", "Last Modified Date"),
			new RelatedProperty("type", "Type"),
			new RelatedProperty("address", "Street"),
			new RelatedProperty("city", "City"),
			new RelatedProperty("state", "State"),
			new RelatedProperty("zip", "Postal Code"),
			new RelatedProperty("country", "Country"),
			new RelatedProperty("address2", "Street 2"),
			new RelatedProperty("phone", "Phone"),
			new RelatedProperty("website", "Website"),
		};

		/// <summary>
		/// Used both for the search GTE/LTE filters and by GetDateTime, which casts this property
		/// to DateTime.
		/// </summary>
		internal override string DateFieldName => "createdate";

		/// <summary>
		/// A company without a name gets the title "Company" from the base fallback.
		/// </summary>
		internal override string GetTitle(JObject properties) =>
			(string)properties["name"];

		internal override string GetDescription(JObject properties) =>
			(string)properties["description"];
	}
}
