using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Arthur.Api
{
	/// <summary>
	/// Tenants use the same field layout as contacts but have their own "tenants" endpoint.
	/// </summary>
	internal class TenantRecordType : ArthurRecordType
	{
		internal static string SingularName => "Tenant";
		internal static string PluralName => $"{SingularName}s";

		public override string EntityApiEndPoint => "tenants";

		/// <summary>
		/// Keep descriptors unique; the inverted map used for writing depends on it.
		/// </summary>
		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
			new Dictionary<string, AddressBookFieldDescriptor>
			{
				{ "Id",AddressBookFieldDescriptor.Id},
                { "CompanyDisplayName",AddressBookFieldDescriptor.CompanyName},
                { "DisplayName", AddressBookFieldDescriptor.ContactName},
				{ "PrimaryEmailAddress",AddressBookFieldDescriptor.Email},
				{ "SecondaryEmailAddress",AddressBookFieldDescriptor.Email2},
				{ "MobilePhoneNumber",PhoneMobile},
				{ "FullPostalAddress",AddressBookFieldDescriptor.Street},
				{ "HomePhoneNumber",PhoneHome},
				{ "CreatedAt", AddressBookFieldDescriptor.CreatedAt }
			};

		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap =>
			PropertyToDescriptorMap.InvertDictionary();

		/// <summary>
		/// Tenant records need an id, email and display name, as contacts do.
		/// </summary>
		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
		{
			AddressBookFieldDescriptor.Id,
			AddressBookFieldDescriptor.Email,
			AddressBookFieldDescriptor.ContactName
		};
	}
}
