/*
 * Describes organization records of the crm module's organization resource for the shared record
 * type base, which receives these maps and select fields. It adds relation_type.id to the base
 * select fields. It maps API properties to address book fields in one map and back in another. The
 * reverse map holds only five top-level properties, so the three visiting address entries have no
 * mapping back.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Simplicate.Api
{
	internal class SimplicateOrganizationRecordType : SimplicateRecordType
	{
		internal static string SingularName => "Organization";
		internal static string PluralName => SingularName + "s";

		public SimplicateOrganizationRecordType(SimplicateAddin addin, RelatedDataRecordType[] related) : base(addin, "crm", "organization", SingularName, true, related) { }

		private static readonly string[] ExtraFields =
		{
			"relation_type.id"
		};

		/// <summary>
		/// relation_type.id is added to the base select fields for organization requests.
		/// </summary>
		internal override IEnumerable<string> Fields => base.Fields.Concat(ExtraFields);
		/// <summary>
		/// Street, city and postal code come only from the visiting_address entries here; none of
		/// them appear in the reverse map below.
		/// </summary>
		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
		{
			{ "name", AddressBookFieldDescriptor.CompanyName },
			{ "email", AddressBookFieldDescriptor.Email },
			{ "phone", AddressBookFieldDescriptor.Phone },
			{ "url", AddressBookFieldDescriptor.Website },
			{ "note", AddressBookFieldDescriptor.Notes },
			{ "visiting_address.line_1", AddressBookFieldDescriptor.Street },
			{ "visiting_address.locality.name", AddressBookFieldDescriptor.City },
			{ "visiting_address.postal_code", AddressBookFieldDescriptor.PostalCode },
		};
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
		{
			{ AddressBookFieldDescriptor.CompanyName, "name" },
			{ AddressBookFieldDescriptor.Email, "email" },
			{ AddressBookFieldDescriptor.Phone, "phone" },
			{ AddressBookFieldDescriptor.Website, "url" },
			{ AddressBookFieldDescriptor.Notes, "note" },
		};
		/// <summary>
		/// Company name is the only descriptor listed as required for organizations.
		/// </summary>
		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = { AddressBookFieldDescriptor.CompanyName };
	}
}
