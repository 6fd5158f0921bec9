/*
 * Describes tenant records, which are read from the tenants endpoint and carry notes,
 * conversations and tags as related data. The type cannot be created. It maps the same JSON
 * properties onto the same address book fields as the contact type, but it keeps the base's
 * non-child flag.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Arthur.Api
{
	internal class TenantRecordType : ArthurRecordType
	{
		internal static string SingularName => "Tenant";
		internal static string PluralName => $"{SingularName}s";

		public override string EntityApiEndPoint => "tenants";

		/// <summary>
		/// This constructor fixes the id and name as Tenant. It chains to the protected constructor
		/// so that a derived type can pass its own id, name and related types.
		/// </summary>
		internal TenantRecordType(ArthurAddin addin)
			: this(addin, "Tenant", SingularName, false, new RelatedDataRecordType[]
			{
				new ArthurRelatedNoteRecordType(addin),
				new ArthurRelatedConversationRecordType(addin),
				new ArthurRelatedTagRecordType(addin),
			})
		{
		}

		protected TenantRecordType(ArthurAddin addin, string id, string name, bool canCreate, RelatedDataRecordType[] relatedDataRecordTypes)
			: base(addin, id, name, canCreate, relatedDataRecordTypes)
		{
		}

		/// <summary>
		/// These entries match the contact type's map one for one, so tenant and contact JSON fill
		/// the same fields.
		/// </summary>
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
		/// The map is inverted again on every read. This depends on each descriptor appearing once
		/// in the map.
		/// </summary>
		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap =>
			PropertyToDescriptorMap.InvertDictionary();

		/// <summary>
		/// A tenant must have an id, a primary email and a display name.
		/// </summary>
		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
		{
			IdField,
			AddressBookFieldDescriptor.Email,
			AddressBookFieldDescriptor.ContactName
		};
	}
}
