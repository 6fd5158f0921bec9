/*
 * Describes the Halo site record type, which can be created and whose ids take the form
 * "Site/{0}". Its fields reuse standard descriptors renamed for display, such as four street
 * lines. The read map also takes notes, logo and website from the client properties. The reverse
 * map covers only the site name, organisation, phone and address fields, so those three client
 * values appear only in the read direction. Listing, searching and picture decoding come from the
 * shared Halo base class, which reads results from the "sites" array.
 */
using System.Collections.Generic;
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

namespace CrmAddin.Halo.Api
{
	internal class SiteRecordType : HaloRecordType
	{

		internal static string SingularName { get; } = "Site";

		/// <summary>
		/// Static initializers run in textual order, so this runs after SingularName and gives
		/// "Sites". Placed above it, the concatenation would use null and give "s".
		/// </summary>
		internal static string PluralName { get; } = SingularName + "s";

		protected override string IdFormat { get; } = "Site/{0}";

		protected override string ListResponseDataProperty => "sites";

		/// <summary>
		/// Each descriptor is a renamed clone of a standard one, so the four address lines share
		/// the Street kind under different display names.
		/// </summary>
		internal static readonly AddressBookFieldDescriptor Site_Name = AddressBookFieldDescriptor.ContactName.CloneWithNewName("Site Name");
		internal static readonly AddressBookFieldDescriptor Organisation = AddressBookFieldDescriptor.CompanyName.CloneWithNewName("Organisation");
		internal static readonly AddressBookFieldDescriptor Line_1 = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 1");
		internal static readonly AddressBookFieldDescriptor Line_2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 2");
		internal static readonly AddressBookFieldDescriptor Line_3 = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 3");
		internal static readonly AddressBookFieldDescriptor Line_4 = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 4");

		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
		{
			{ "name", Site_Name},
			{"client_name", Organisation},
			{"phonenumber", AddressBookFieldDescriptor.Phone},
			{"delivery_address.line1", Line_1 },
			{"delivery_address.line2", Line_2 },
			{"delivery_address.line3", Line_3 },
			{"delivery_address.line4", Line_4 },
			{"delivery_address.postcode", AddressBookFieldDescriptor.PostalCode },
			{"client.notes", AddressBookFieldDescriptor.Notes },
			{ "client.logo", AddressBookFieldDescriptor.Picture },
			{ "client.website", AddressBookFieldDescriptor.Website },
		};

		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
		{
			{ Site_Name, "name"},
			{Organisation, "client_name"},
			{AddressBookFieldDescriptor.Phone, "phonenumber"},
			{Line_1, "delivery_address.line1" },
			{Line_2, "delivery_address.line2" },
			{Line_3, "delivery_address.line3" },
			{Line_4, "delivery_address.line4"},
			{AddressBookFieldDescriptor.PostalCode, "delivery_address.postcode" },
		};

		/// <summary>
		/// A site needs both a name and an organisation.
		/// </summary>
		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
		{
			Site_Name,
			Organisation,
		};

		/// <summary>
		/// Passes "Site" as the API resource and id prefix, and true as the create flag. Unlike
		/// clients, sites keep the base matching of starts-with or contains.
		/// </summary>
		public SiteRecordType(ICrmAddin addin) : base(addin, "Site", SingularName, true)
		{

		}


	}
}
