/*
 * Describes the supplier record type and its ids of the form Supplier/{n}. Its twelve JSON
 * properties map one to one onto address book fields in both directions, with extra phone fields
 * cloned from the standard phone descriptor. Suppliers can be created, but phone activities cannot
 * be created for them. Tickets, CRM notes, contacts, supplier contracts, assets and items are
 * linked to each supplier.
 */
using System.Collections.Generic;
using CrmAddin.Halo.Api.RelatedRecordTypes;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Halo.Api.RecordTypes
{
	internal class SupplierRecordType : HaloRecordType
	{
		internal static string SingularName => "Supplier";

		internal static string PluralName => SingularName + "s";

		protected override string IdFormat => SingularName + "/{0}";

		/// <summary>
		/// Clones of the phone descriptor, so these extra numbers keep the phone field type while
		/// carrying their own labels.
		/// </summary>
		internal static readonly AddressBookFieldDescriptor Phone_2 = AddressBookFieldDescriptor.Phone.CloneWithNewName("Phone 2");
		internal static readonly AddressBookFieldDescriptor Phone_3 = AddressBookFieldDescriptor.Phone.CloneWithNewName("Phone 3");
		internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");

		protected override string ListResponseDataProperty => "suppliers";

		/// <summary>
		/// Both phone-activity actions are turned off for suppliers.
		/// </summary>
		public override bool SupportsCreatePhoneActivity => false;
		public override bool SupportsCreatePhoneActivityAndShow => false;

		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
		{
			["contact_name"] = AddressBookFieldDescriptor.ContactName,
			["name"] = AddressBookFieldDescriptor.CompanyName,
			["email_address"] = AddressBookFieldDescriptor.Email,
			["phone_number"] = AddressBookFieldDescriptor.Phone,
			["logo"] = AddressBookFieldDescriptor.Picture,
			["phone_number_2"] = Phone_2,
			["phone_number_3"] = Phone_3,
			["mobile"] = Mobile,
			["fax"] = AddressBookFieldDescriptor.Fax,
			["notes"] = AddressBookFieldDescriptor.Notes,
			["address"] = AddressBookFieldDescriptor.Address,
			["website"] = AddressBookFieldDescriptor.Website,
		};

		/// <summary>
		/// This is the exact reverse of the map above, so every field that is read also maps back
		/// to a property.
		/// </summary>
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
		{
			[AddressBookFieldDescriptor.ContactName] = "contact_name",
			[AddressBookFieldDescriptor.CompanyName] = "name",
			[AddressBookFieldDescriptor.Email] = "email_address",
			[AddressBookFieldDescriptor.Phone] = "phone_number",
			[AddressBookFieldDescriptor.Picture] = "logo",
			[Phone_2] = "phone_number_2",
			[Phone_3] = "phone_number_3",
			[Mobile] = "mobile",
			[AddressBookFieldDescriptor.Fax] = "fax",
			[AddressBookFieldDescriptor.Notes] = "notes",
			[AddressBookFieldDescriptor.Address] = "address",
			[AddressBookFieldDescriptor.Website] = "website",
		};

		/// <summary>
		/// A supplier needs a company name, which maps to the "name" property.
		/// </summary>
		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[] { AddressBookFieldDescriptor.CompanyName };

		/// <summary>
		/// The related users are shown as "Contact", which makes HaloRelatedUsersType add its extra
		/// query and turn off showing; the related items are shown as "Item".
		/// </summary>
		public SupplierRecordType(HaloAddinBase addin)
			: base(addin, SingularName, SingularName, true, new HaloRelatedRecordType[]
			{
				new HaloRelatedTicketsType(addin),
				new HaloRelatedCrmNotesType(addin),
				new HaloRelatedUsersType(addin, "Contact"),
				new HaloRelatedContractsType(addin, "SupplierContract"),
				new HaloRelatedAssetsType(addin),
				new HaloRelatedItemsType(addin, "Item"),
			})
		{
		}
	}
}
