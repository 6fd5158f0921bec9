/*
 * Defines the shared base for the record types, which read records from JSON. It builds each
 * record's id from the record type's Id, the company entity id and the record's own id. It
 * declares the extra field descriptors that subclasses use in their property maps. Subclasses
 * supply the API endpoint and override the property maps and required fields.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Arthur.Api
{
	internal abstract class ArthurRecordType : CrmRecordType
	{
		/// <summary>
		/// With an Id of Tenant, a CompanyEntityId of 5 and a record id of 42, GetAbrIdFromJson
		/// produces Tenant/5/42.
		/// </summary>
		protected override string IdFormat => base.Id + "/{0}/{1}";

		public override bool SupportsShowRecordInEditMode => true;

		public override bool SupportsCreatePhoneActivity => false;

		public override bool SupportsCreatePhoneActivityAndShow => false;

		/// <summary>
		/// Defaults to false. The contact type overrides it to true.
		/// </summary>
		public virtual bool IsChildEntity => false;

		internal static AddressBookFieldDescriptor PhoneHome = AddressBookFieldDescriptor.Phone.CloneWithNewName("Home Phone");
		internal static AddressBookFieldDescriptor PhoneMobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile Phone");
		internal static AddressBookFieldDescriptor Street2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 2");
		internal static AddressBookFieldDescriptor Email2 = AddressBookFieldDescriptor.Email.CloneWithNewName("Email 2");
		internal static AddressBookFieldDescriptor IdField = new AddressBookFieldDescriptor("ArthurId", FieldType.Text, FieldWellKnownName.Custom, "Id");
		internal static AddressBookFieldDescriptor CreatedAt = new AddressBookFieldDescriptor("ArthurCreatedAt", FieldType.Text, FieldWellKnownName.Custom, "Created At");
		internal static AddressBookFieldDescriptor SearchField = new AddressBookFieldDescriptor("ArthurSearch", FieldType.Text, FieldWellKnownName.Custom, "Search");

		public override string GetAbrIdFromJson(JObject json)
		{
			var rawRecordId = (string)json.SelectToken(IdProperty);
			var rawEntityId = (string)json.SelectToken("CompanyEntityId");
			// Only a missing record id yields null. A missing CompanyEntityId is formatted as an
			// empty string, leaving a blank middle segment such as Tenant//42.
			if (rawRecordId == null)
			{
				return null;
			}
			return string.Format(IdFormat, rawEntityId, rawRecordId);
		}

		public ArthurRecordType(ArthurAddin addin, string id, string name, bool canCreate, RelatedDataRecordType[] relatedDataRecordTypes)
			: base(addin, id, name, canCreate, false, relatedDataRecordTypes, false)
		{
		}

		/// <summary>
		/// The default requires only ContactName. Each shown subclass replaces this list.
		/// </summary>
		protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
		{
			AddressBookFieldDescriptor.ContactName
		};

		public override Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
		{
			throw new NotImplementedException();
		}

		public abstract string EntityApiEndPoint { get; }
	}
}
