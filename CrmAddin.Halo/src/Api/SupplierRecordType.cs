/*
 * Describes the Halo supplier record to the address book layer by supplying constants and lookup
 * tables that the HaloRecordType base consumes. Two dictionaries translate between supplier JSON
 * property names and address book field descriptors in opposite directions. RequiredDescriptors
 * marks company name as the one field a record must carry. Extra phone numbers are renamed copies
 * of the standard phone descriptor.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Halo.Api
{
	// ReSharper disable once UnusedType.Global
	internal class SupplierRecordType : HaloRecordType
	{
		#region parameters

		internal static string SingularName => "Supplier";

		internal static string PluralName => SingularName + "s";

		/// <summary>
		/// Composite format with a single {0} placeholder, so an id of 42 yields "Supplier/42".
		/// </summary>
		protected override string IdFormat => "Supplier/{0}";

		protected override string ListResponseDataProperty => "suppliers";

		/// <summary>
		/// Both phone activity options are switched off for suppliers, whatever phone numbers the
		/// record holds.
		/// </summary>
		public override bool SupportsCreatePhoneActivity => false;

		public override bool SupportsCreatePhoneActivityAndShow => false;

		#endregion parameters

		// ReSharper disable once InconsistentNaming
		internal static readonly AddressBookFieldDescriptor Phone_2 = AddressBookFieldDescriptor.Phone.CloneWithNewName("Phone 2");

		// ReSharper disable once InconsistentNaming
		internal static readonly AddressBookFieldDescriptor Phone_3 = AddressBookFieldDescriptor.Phone.CloneWithNewName("Phone 3");

		// ReSharper disable once InconsistentNaming
		internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");

		/// <summary>
		/// Keys are property names in supplier JSON. Indexer initializers overwrite rather than
		/// throw on an equal key, so the Phone_2, Phone_3 and Mobile entries rely on those clones
		/// comparing unequal to Phone.
		/// </summary>
		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; }
		 = new Dictionary<string, AddressBookFieldDescriptor>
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
			["website"] = AddressBookFieldDescriptor.Website
		};

		/// <summary>
		/// Mirror of PropertyToDescriptorMap, so adding or renaming a field means changing both
		/// tables so lookups in each direction agree.
		/// </summary>
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; }
		 = new Dictionary<AddressBookFieldDescriptor, string>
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
			[AddressBookFieldDescriptor.Website] = "website"
		};

		/// <summary>
		/// Only the company name, stored under "name", is required.
		/// </summary>
		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; }
			= { AddressBookFieldDescriptor.CompanyName };

		public SupplierRecordType(ICrmAddin addin)
			: base(addin, "Supplier", "Supplier", true)
		{
		}
	}
}
