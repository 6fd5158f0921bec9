/*
 * Describes contact records that belong to a company entity. The type is flagged as a child entity
 * and cannot be created. Its API endpoint is empty. It maps the JSON properties of a contact onto
 * address book fields. A contact must have an id, a primary email and a display name.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json;

namespace CrmAddin.Arthur.Api
{
	internal class EntityContactRecordType : ArthurRecordType
	{
		internal static string SingularName => "Contact";
		internal static string PluralName => $"{SingularName}s";

		public override string EntityApiEndPoint => "";

		internal EntityContactRecordType(ArthurAddin addin)
			: base(addin, "EntityContact", SingularName, false, null)
		{
		}
		public override bool IsChildEntity => true;

		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
			new Dictionary<string, AddressBookFieldDescriptor>
			{
				{ "Id",IdField},
				{ "CompanyDisplayName",AddressBookFieldDescriptor.CompanyName},
				{ "DisplayName", AddressBookFieldDescriptor.ContactName},
				{ "PrimaryEmailAddress",AddressBookFieldDescriptor.Email},
				{ "SecondaryEmailAddress",Email2},
				{ "MobilePhoneNumber",PhoneMobile},
				{ "FullPostalAddress",AddressBookFieldDescriptor.Street},
				{ "HomePhoneNumber",PhoneHome},
				{ "CreatedAt", CreatedAt }
			};

		/// <summary>
		/// The map is inverted again on every read. Inverting works only because each descriptor
		/// appears once in PropertyToDescriptorMap.
		/// </summary>
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap =>
			PropertyToDescriptorMap.InvertDictionary();

		/// <summary>
		/// These three fields come from the Id, PrimaryEmailAddress and DisplayName properties in
		/// the map above.
		/// </summary>
		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
		{
			IdField,
			AddressBookFieldDescriptor.Email,
			AddressBookFieldDescriptor.ContactName
		};
	}
}
