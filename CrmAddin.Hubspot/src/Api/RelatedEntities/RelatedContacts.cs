/*
 * Describes associated HubSpot contacts as child records, requesting name, contact, address and
 * company properties. The title joins first and last name, the description is the message
 * property, and dates come from createdate.
 */
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Hubspot.Api.RelatedEntities
{
	internal class RelatedContacts : HubspotRelatedEntity
	{
		internal RelatedContacts(HubspotAddin addin)
			: base(addin)
		{ }

		internal override string ObjectTypeId => "0-1";

		internal override string ObjectName => "contacts";

		internal override string Plural => "Contacts";

		internal override string Singular => "Contact";

		internal override RelatedDataKind Kind => RelatedDataKind.Child;

		/// <summary>
		/// Display names become field keys in GetFields, so each must stay unique.
		/// </summary>
		internal override RelatedProperty[] Properties => new[]
		{
			new RelatedProperty("hs_lastmodifieddate", "Last Modified"),
			new RelatedProperty("firstname", "First Name"),
			new RelatedProperty("lastname", "Last Name"),
			new RelatedProperty("message", "Message"),
			new RelatedProperty("createdate", "Created"),
			new RelatedProperty("phone", "Phone"),
			new RelatedProperty("mobilephone", "Mobile"),
			new RelatedProperty("company", "Company"),
			new RelatedProperty("associatedcompanyid", "Associated Company Id"),
			new RelatedProperty("email", "Email Address"),
			new RelatedProperty("jobtitle", "Job Title"),
			new RelatedProperty("website", "Website"),
			new RelatedProperty("address", "Street"),
			new RelatedProperty("city", "City"),
			new RelatedProperty("state", "State"),
			new RelatedProperty("zip", "Postal Code"),
			new RelatedProperty("country", "Country"),
		};

		internal override string DateFieldName => "createdate";

		/// <summary>
		/// Missing tokens format as empty text, so firstname "A" with no lastname gives "A" after
		/// Trim. With neither, the title is an empty string rather than null, so the base "Contact"
		/// fallback is not applied.
		/// </summary>
		internal override string GetTitle(JObject properties) =>
			$"{properties["firstname"]} {properties["lastname"]}".Trim();

		internal override string GetDescription(JObject properties) =>
			(string)properties["message"];
	}
}
