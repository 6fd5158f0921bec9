using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Airship.Api
{
	/// <summary>
	/// Airship's contacts: searched, listed page by page along the API's page token, and created.
	/// </summary>
	internal class ContactsEntityType : CrmEntityTypeCursor
	{
		public override string SingularName => "Contact";

		public override string ApiResource => "contacts";

		internal static ContactsEntity Deserialize(JObject json)
		{
			var contact = json.ToObject<ContactsEntity>();
			contact.SetId((string)json["id"]);
			return contact;
		}

		private static AirshipRestClient Client(ICrmAddin addin) => ((AirshipAddin)addin).Client;

		public override async Task<IEnumerable<CrmEntity>> SearchAsync(ICrmAddin addin, SearchParameters searchParameters)
		{
			if (!string.IsNullOrEmpty(searchParameters.Id))
			{
				return new[] { await GetAsync(addin, searchParameters.Id, false).ConfigureAwait(false) };
			}
			var found = await Client(addin).SearchContacts(searchParameters, searchParameters.Offset + searchParameters.Count).ConfigureAwait(false);
			return ((JArray)found["contacts"]).OfType<JObject>().Select(Deserialize).ToArray();
		}

		public override Task<IEnumerable<CrmEntity>> ListAsync(ICrmAddin addin, DateTime modifiedAfterUtc, int start, int count, CancellationToken cancellationToken) => throw new NotSupportedException();

		public override async Task<(IEnumerable<CrmEntity>, string cursor)> ListAsync(ICrmAddin addin, DateTime modifiedAfterUtc, string cursor, int count, CancellationToken cancellationToken)
		{
			var page = await Client(addin).ListContacts(cursor, count, cancellationToken).ConfigureAwait(false);
			return (((JArray)page["contacts"]).OfType<JObject>().Select(Deserialize).ToArray(), (string)page["next_page_token"]);
		}

		public override async Task<CrmEntity> GetAsync(ICrmAddin addin, string id, bool withPictures) =>
			Deserialize(await Client(addin).GetContact(id).ConfigureAwait(false));

		public override CrmEntity CreateEmptyEntity() => new ContactsEntity();

		public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr) => new ContactsEntity(abr);
	}

	/// <summary>
	/// An Airship contact as the API names its fields.
	/// </summary>
	[JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
	internal class ContactsEntity : CrmEntity
	{
		public string first_name { get; set; }
		public string last_name { get; set; }
		public string email { get; set; }
		public string mobile_number { get; set; }
		public string postcode { get; set; }

		public override IEnumerable<AddressBookField> GetABFields() => new[]
		{
			new AddressBookField(AddressBookFieldDescriptor.FirstName, first_name),
			new AddressBookField(AddressBookFieldDescriptor.LastName, last_name),
			new AddressBookField(AddressBookFieldDescriptor.Email, email),
			new AddressBookField(AddressBookFieldDescriptor.Phone, mobile_number),
			new AddressBookField(AddressBookFieldDescriptor.PostalCode, postcode),
		};

		internal ContactsEntity()
		{
		}

		internal ContactsEntity(AddressBookRecord abr)
		{
			first_name = abr.FirstName;
			last_name = abr.LastName;
			email = abr.Email;
			mobile_number = abr.Phone;
			postcode = abr.PostalCode;
		}
	}
}
