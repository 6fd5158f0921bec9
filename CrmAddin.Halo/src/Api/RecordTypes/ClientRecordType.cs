/*
 * Describes the client record type: list results are read from the "clients" array, the JSON
 * "name" property maps to and from the company-name field, that field is required, and name
 * matching compares company names only.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Halo.Api.RecordTypes
{
	internal class ClientRecordType : HaloRecordType
	{
		protected override string ListResponseDataProperty => "clients";

		protected override AddressBookRecordExtensions.NameMatchFlags NameMatchFlags => AddressBookRecordExtensions.NameMatchFlags.CompanyName;

		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
		{
			["name"] = AddressBookFieldDescriptor.CompanyName,
		};

		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
		{
			[AddressBookFieldDescriptor.CompanyName] = "name",
		};

		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[] { AddressBookFieldDescriptor.CompanyName };

		/// <summary>
		/// The id "Client" is the path passed to the list and single-record calls and the prefix
		/// that ids must carry in SearchAsync; creation is turned off and no related record types
		/// are passed.
		/// </summary>
		public ClientRecordType(ICrmAddin addin)
			: base(addin, "Client", "Customer", false, null)
		{
		}
	}
}
