/*
 * Defines the contact record type, registered as "contacts", which maps name parts between Kommo
 * contact JSON and address book descriptors and matches search names as a person name.
 */
using System.Collections.Generic;
using System.Net.Http;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Kommo.Api
{
	internal class KommoContactRecordType : KommoRecordType
	{
		internal static string SingularName => "Contact";
		internal static string PluralName => SingularName + "s";

		protected override AddressBookRecordExtensions.NameMatchFlags NameMatchFlag => AddressBookRecordExtensions.NameMatchFlags.PersonName;

		/// <summary>
		/// CompanyName is filled from the first linked company's id, not from a name. The cursor
		/// later swaps that id for the company's cached name, or for null when no such company was
		/// loaded.
		/// </summary>
		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new()
		{
			["name"] = AddressBookFieldDescriptor.ContactName,
			["first_name"] = AddressBookFieldDescriptor.FirstName,
			["last_name"] = AddressBookFieldDescriptor.LastName,
			["_embedded.companies[0].id"] = AddressBookFieldDescriptor.CompanyName,
		};
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new()
		{
			[AddressBookFieldDescriptor.ContactName] = "name",
			[AddressBookFieldDescriptor.FirstName] = "first_name",
			[AddressBookFieldDescriptor.LastName] = "last_name",
			[AddressBookFieldDescriptor.CompanyName] = "_embedded.companies[0].id",
		};

		public KommoContactRecordType(KommoAddin addin) : base(addin, PluralName.ToLowerInvariant(), SingularName) { }
	}
}
