/*
 * Describes the contact record type to the host and turns search results into ContactEntity
 * objects. SearchAsync gets a JSON array through the add-in's REST client and maps each element
 * through Deserialize. Deserialize copies the named properties and builds the entity id as a small
 * JSON object holding the record's ID and ContactURL; SurefireAddin.GetPopUrl later parses that id
 * to open the record. Listing and fetching by id throw NotImplementedException.
 */
namespace CrmAddin.Surefire.Api
{
	using Newtonsoft.Json.Linq;
    using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using IXRIRIX.Common;
	using IXRIRIX.Common.Core;
	using IXRIRIX.Common.CrmAddin;

	internal class ContactEntityType : CrmEntityType
	{
		public override string SingularName => "Contact";

		/// <summary>
		/// Also serves as the record type id: SurefireAddin builds record types with it and matches
		/// a record's Type.Id against it.
		/// </summary>
		public override string ApiResource => $"contactentity";

		private static ContactEntity Deserialize(JToken token)
		{
			// new Uri throws when a token has no ContactURL or holds a relative one, so such a
			// search element fails its whole result.
			var entity = new ContactEntity()
			{
				title = (string)token["Title"],
				fullName = (string)token["FullName"],
				firstName = (string)token["FirstName"],
				surname = (string)token["Surname"],
				companyName = (string)token["CompanyName"],
				contactType = (string)token["ContactType"],
				phone = (string)token["Phone"],
				mobile = (string)token["Mobile"],
				otherPhone = (string)token["OtherPhone"],
				addressStreet = (string)token["AddressStreet"],
				area = (string)token["Area"],
				town = (string)token["Town"],
				country = (string)token["Country"],
				postcode = (string)token["Postcode"],
				email = (string)token["Email"],
				webAddress = (string)token["WebAddress"],
				contactURL = new Uri((string)token["ContactURL"]),
				notes = (string)token["Notes"],
			};

			// ID appears to be unusable (maybe internal for the db?).
			// The Pop URL is unique to the user, and when opened redirects to an HTML view of the record.
			// this is a unique identifier for a surefire user and we dont really have much else to use ...
			var idstuff = new { ID = (string)token["ID"], contactURL = (string)token["ContactURL"] };

			// The id is the JSON text of both values; for ID "42" it is an object with an "ID" key
			// of "42" and a "contactURL" key holding the link. The key name must stay
			// "contactURL", since GetPopUrl reads it.
			entity.SetId(JObject.FromObject(idstuff).ToString());

			return entity;
		}

		public override async Task<IEnumerable<CrmEntity>> SearchAsync(ICrmAddin addin, SearchParameters searchParameters)
		{
			// The cast gives null for any other add-in type, and Client is only set by
			// SurefireAddin.Load, so Load must run first.
			var client = (addin as SurefireAddin).Client;

			JArray records = await client.SearchAsync(searchParameters).ConfigureAwait(false);

			// Select is lazy, so Deserialize runs, and any Uri exception surfaces, only when the
			// caller enumerates, in SurefireAddin.Search's ToArray.
			return records.Select(x => ContactEntityType.Deserialize(x));
		}

		public override Task<IEnumerable<CrmEntity>> ListAsync(ICrmAddin addin, DateTime modifiedAfterUtc, int start, int count, CancellationToken cancellationToken)
		{
			throw new NotImplementedException();
		}

		public override Task<CrmEntity> GetAsync(ICrmAddin addin, string id, bool withPictures)
		{
			throw new NotImplementedException();
		}

		public override CrmEntity CreateEmptyEntity()
		{
			return new ContactEntity();
		}

		public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr)
		{
			return new ContactEntity(abr);
		}
	}
}
