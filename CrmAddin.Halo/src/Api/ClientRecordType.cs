/*
 * Describes the Halo client record as a non-creatable record type with one mapped field, the
 * company name, which is read from and written to the JSON property "name". Listing and searching
 * come from the shared Halo base class, which reads results from the "clients" array of each list
 * response and matches names by substring only.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Configuration;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;
using static IXRIRIX.Common.Extensions.AddressBookRecordExtensions;

namespace CrmAddin.Halo.Api
{
	internal class ClientRecordType : HaloRecordType
	{
		protected override string ListResponseDataProperty => "clients";

		protected override NameMatchFlags NameMatchFlags => NameMatchFlags.Contains;

		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
		{
			{ "name", AddressBookFieldDescriptor.CompanyName}
		};

		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
		{
			{ AddressBookFieldDescriptor.CompanyName, "name"},
		};

		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
		{
			AddressBookFieldDescriptor.CompanyName,
		};

		/// <summary>
		/// Passes "Client" as the id and false as the create flag. The list calls use this id as
		/// the API resource, and searches use it as the prefix that record ids must carry.
		/// </summary>
		public ClientRecordType(ICrmAddin addin) : base(addin, "Client", "Customer", false)
		{

		}
	}
}
