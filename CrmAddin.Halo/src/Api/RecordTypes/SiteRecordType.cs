/*
 * Describes the site record type and its ids of the form Site/{n}. Fields come from the site's own
 * properties, its delivery address and its client, and sites can be created. Users, tickets,
 * assets, stock and client contracts are linked to each site.
 */
using System.Collections.Generic;
using CrmAddin.Halo.Api.RelatedRecordTypes;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Halo.Api.RecordTypes
{
	internal class SiteRecordType : HaloRecordType
	{
		internal static string SingularName => "Site";

		/// <summary>
		/// Appends "s" to the singular name, giving "Sites".
		/// </summary>
		internal static string PluralName => SingularName + "s";
		protected override string IdFormat => SingularName + "/{0}";

		/// <summary>
		/// These descriptors are copies of standard ones with Halo labels. The four address lines
		/// all keep the street field's type.
		/// </summary>
		internal static readonly AddressBookFieldDescriptor Site_Name = AddressBookFieldDescriptor.ContactName.CloneWithNewName("Site Name");
		internal static readonly AddressBookFieldDescriptor Organisation = AddressBookFieldDescriptor.CompanyName.CloneWithNewName("Organisation");
		internal static readonly AddressBookFieldDescriptor Line_1 = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 1");
		internal static readonly AddressBookFieldDescriptor Line_2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 2");
		internal static readonly AddressBookFieldDescriptor Line_3 = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 3");
		internal static readonly AddressBookFieldDescriptor Line_4 = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 4");

		protected override string ListResponseDataProperty => "sites";

		/// <summary>
		/// Dotted keys such as delivery_address.line1 name properties inside nested objects of the
		/// site JSON.
		/// </summary>
		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
		{
			["name"] = Site_Name,
			["client_name"] = Organisation,
			["phonenumber"] = AddressBookFieldDescriptor.Phone,
			["delivery_address.line1"] = Line_1,
			["delivery_address.line2"] = Line_2,
			["delivery_address.line3"] = Line_3,
			["delivery_address.line4"] = Line_4,
			["delivery_address.postcode"] = AddressBookFieldDescriptor.PostalCode,
			["client.notes"] = AddressBookFieldDescriptor.Notes,
			["client.logo"] = AddressBookFieldDescriptor.Picture,
			["client.website"] = AddressBookFieldDescriptor.Website,
		};

		/// <summary>
		/// Notes, picture and website, which are read through client, have no entry here, so only
		/// the eight fields listed map back to properties.
		/// </summary>
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
		{
			[Site_Name] = "name",
			[Organisation] = "client_name",
			[AddressBookFieldDescriptor.Phone] = "phonenumber",
			[Line_1] = "delivery_address.line1",
			[Line_2] = "delivery_address.line2",
			[Line_3] = "delivery_address.line3",
			[Line_4] = "delivery_address.line4",
			[AddressBookFieldDescriptor.PostalCode] = "delivery_address.postcode",
		};

		/// <summary>
		/// A site needs both a site name and an organisation.
		/// </summary>
		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[] { Site_Name, Organisation };

		/// <summary>
		/// The related users are shown as "User" and the related items as "Stock", and those names
		/// change how their queries and show support behave.
		/// </summary>
		public SiteRecordType(HaloAddinBase addin)
			: base(addin, SingularName, SingularName, true, new HaloRelatedRecordType[]
			{
				new HaloRelatedUsersType(addin, "User"),
				new HaloRelatedTicketsType(addin),
				new HaloRelatedAssetsType(addin),
				new HaloRelatedItemsType(addin, "Stock"),
				new HaloRelatedContractsType(addin, "ClientContract"),
			})
		{
		}
	}
}
