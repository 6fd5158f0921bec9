/*
 * Describes the SmartOffice "ContactVendor" record type, labelled "Vendor", whose one Name field
 * maps in both directions to the address book company name.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SmartOffice.Api
{
	class ContactVendorRecordType : SmartOfficeRecordType
	{
		internal new static string SingularName { get { return "Vendor"; } }
		internal new static string PluralName { get { return $"{SingularName}s"; } }

		/// <summary>
		/// Vendors are searched by the single Name field rather than by separate person name parts.
		/// </summary>
		protected override string[] SearchableNameFields { get; } = { "Name" };

		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
		{
			{ "Name",		AddressBookFieldDescriptor.CompanyName },
		};

		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
		{
			{ AddressBookFieldDescriptor.CompanyName,	"Name" },
		};

		public ContactVendorRecordType( ICrmAddin addin ) : base( addin, "ContactVendor", SingularName )
		{
		}
	}
}
