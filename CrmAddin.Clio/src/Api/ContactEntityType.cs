/*
 * Connects Clio contacts to the add-in's generic entity model: it searches for contacts, fetches
 * them by id and converts them to and from address book records. A search with an id becomes a
 * direct fetch. Otherwise one query string is taken from the first non-empty criterion and sent to
 * the client's contact search, which can be narrowed to one contact type. When a contact becomes a
 * record, its picture is changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Clio.Api
{
	internal class ContactEntityType : CrmEntityType
    {
		public override String SingularName { get => "Contact"; }

		public override String ApiResource { get => "contacts"; }

		public override Boolean SupportsShowRecordInEditMode { get => true; }

		public override Boolean SupportsCreatePhoneActivity { get => true; }

		public override async Task<IEnumerable<CrmEntity>> SearchAsync(ICrmAddin addin, SearchParameters searchParameters)
		{
			// An id takes precedence over every other criterion, and paging is ignored. The result
			// is a one-element array holding whatever GetAsync returns.
			if (!String.IsNullOrEmpty(searchParameters.Id))
			{
				return new CrmEntity[] { await GetAsync(addin, searchParameters.Id, searchParameters.WithPictures).ConfigureAwait(false) };
			}

			ClioAddin clioAddin = (ClioAddin)addin;

			// Candidates are tried in priority order: telephone, names, email, places, others. For
			// example, with no telephone and Names ["Ann", "Lee"], the query is "Ann Lee". If
			// every candidate is null or empty, First throws InvalidOperationException.
			String query = new String[]
			{
				ClioAddin.GetSearchTel(searchParameters.TelephoneNumber, clioAddin.Settings.TelSearchStyle),
				String.Join(" ", searchParameters.Names ?? Enumerable.Empty<String>()),
				searchParameters.EmailAddress,
				String.Join(" ", searchParameters.Places ?? Enumerable.Empty<String>()),
				String.Join(" ", searchParameters.Others ?? Enumerable.Empty<String>())
			}.First(q => !String.IsNullOrEmpty(q));

			String type = "";
			// A type filter is set only when a single entity type name is enabled: "People" gives
			// "Person" and "Companies" gives "Company". Otherwise the type stays empty.
			if (clioAddin.Settings.EnabledEntityTypeNames.Length < 2)
			{
				if("People" == clioAddin.Settings.EnabledEntityTypeNames.First()) type = "Person";
				else if ("Companies" == clioAddin.Settings.EnabledEntityTypeNames.First()) type = "Company";
			}

			return await clioAddin.Client.SearchContactsAsync(query, searchParameters.Count, searchParameters.Offset, searchParameters.WithPictures, type).ConfigureAwait(false);
		}

        // The cursor pages through ApiClient.ListContactsAsync itself.
        public override Task<IEnumerable<CrmEntity>> ListAsync(ICrmAddin addin, DateTime modifiedAfterUtc, int start, int count, System.Threading.CancellationToken cancellationToken) => throw new NotSupportedException();

        public override async Task<CrmEntity> GetAsync(ICrmAddin addin, String id, Boolean withPictures)
        {
            return await ((ClioAddin)addin).Client.GetContactAsync(id, withPictures).ConfigureAwait(false);
        }

        public override CrmEntity CreateEmptyEntity()
		{
			return new ContactEntity();
		}

		public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr)
		{
			return new ContactEntity(abr);
		}

		public override AddressBookRecord CreateAbrFromEntity(ICrmAddin addin, CrmEntity entity)
		{
			ContactEntity clioContact = (ContactEntity)entity;
			// The record type is looked up through the add-in from the contact's Type value.
			AddressBookRecord abr = new AddressBookRecord(
				addin.FindAddressBookRecordTypeById(clioContact.Type),
				clioContact.GetId(),
				clioContact.GetABFields().ToArray()
				);

			AddressBookField picture = abr.Fields.FirstOrDefault(f => f.Descriptor == AddressBookFieldDescriptor.Picture);
			if (picture != null)
			{
				//if the picture is a string, try to convert it to URI
				if (picture.Value is String url && Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
				{
					//if is Uri the Outlook addin will automatically download it into an image file; this is not what we want
					//so convert the URI to a Stream
					picture.Value = ApiClient.DownloadAvatarAsync(url);
				}
				else
				{
					//if this is none of the above do not use an avatar at all
					picture.Value = null;
				}
			}

			return abr;
		}
	}
}
