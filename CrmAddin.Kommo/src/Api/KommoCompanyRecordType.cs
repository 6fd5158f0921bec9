/*
 * Defines the company record type, registered under the id "companies", which maps the company
 * name and the WEB and ADDRESS custom fields between Kommo JSON and address book descriptors.
 */
using System.Collections.Generic;
using System.Net.Http;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Kommo.Api
{
	internal class KommoCompanyRecordType : KommoRecordType
	{
		internal static string SingularName => "Company";
		internal static string PluralName => "Companies";

		protected override AddressBookRecordExtensions.NameMatchFlags NameMatchFlag => AddressBookRecordExtensions.NameMatchFlags.CompanyName;

		/// <summary>
		/// Keys are JSONPath-style selectors: the filter picks the custom field with the given
		/// field_code, and values[*].value takes every value that field holds. The reverse map
		/// below must use the same strings.
		/// </summary>
		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new()
		{
			["name"] = AddressBookFieldDescriptor.CompanyName,
			["custom_fields_values[?(@.field_code=='WEB')].values[*].value"] = AddressBookFieldDescriptor.Website,
			["custom_fields_values[?(@.field_code=='ADDRESS')].values[*].value"] = AddressBookFieldDescriptor.Address,
		};
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new()
		{
			[AddressBookFieldDescriptor.CompanyName] = "name",
			[AddressBookFieldDescriptor.Website] = "custom_fields_values[?(@.field_code=='WEB')].values[*].value",
			[AddressBookFieldDescriptor.Address] = "custom_fields_values[?(@.field_code=='ADDRESS')].values[*].value",
		};

		public KommoCompanyRecordType(KommoAddin addin) : base(addin, PluralName.ToLowerInvariant(), SingularName) { }
	}
}
