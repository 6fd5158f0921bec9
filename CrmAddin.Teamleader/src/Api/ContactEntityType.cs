/*
 * Converts contacts between the add-in's address-book records and the remote API's contact
 * resource, and runs contact searches and listings through the add-in's Client. A search with an
 * Id becomes a single GetAsync lookup. Otherwise one free-text term is chosen and result pages are
 * fetched until the requested window is filled. CreateAbrFromEntity and CreateEntityFromAbr both
 * use CustomPhoneFieldDescriptors to carry extra phone numbers as custom fields, so custom phone
 * values only take part when that list has been filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Teamleader.Api
{
    class ContactEntityType : CrmEntityType
    {
        public override string SingularName => "Contact";
        public override string ApiResource => "contact";
        public override bool SupportsCreatePhoneActivity => true;

        /// <summary>
        /// Descriptor ids hold a prefix before the first '-', and the text after it is the custom
        /// field definition id, so "p-abc" maps to "abc". An id with no '-' gives IndexOf -1, which
        /// becomes 0, so the whole id is used.
        /// </summary>
        internal List<AddressBookFieldDescriptor> CustomPhoneFieldDescriptors { get; } = new List<AddressBookFieldDescriptor>();

        public override async Task<IEnumerable<CrmEntity>> SearchAsync(ICrmAddin addin, SearchParameters searchParameters)
        {
            // An id of another resource type yields an empty result instead of falling back to a
            // term search.
            if (!String.IsNullOrEmpty(searchParameters.Id))
            {
                var (_, type, id) = TeamleaderAddin.ParseId(searchParameters.Id);
                if (type == ApiResource)
                {
                    var e = await this.GetAsync(addin, id, searchParameters.WithPictures).ConfigureAwait(false);
                    // A null from GetAsync is filtered out, so a missing contact gives an empty
                    // array rather than one null entry.
                    return new CrmEntity[] { e }.Where(r => r != null).ToArray();
                }
                else
                {
                    return Array.Empty<CrmEntity>();
                }
            }

            string searchTerm = searchParameters.EmailAddress;
            // The term comes from the email first, then the phone, then the joined names.
            // International numbers search by E164 and others by SearchDigits.
            if (String.IsNullOrEmpty(searchTerm) && searchParameters.TelephoneNumber is object)
                searchTerm = searchParameters.TelephoneNumber.International ? searchParameters.TelephoneNumber.E164 : searchParameters.TelephoneNumber.SearchDigits;
            if (String.IsNullOrEmpty(searchTerm) && searchParameters.Names is object)
                searchTerm = String.Join(" ", searchParameters.Names).Trim();

            List<ContactEntity> results = new List<ContactEntity>();
            int page = 1;
			// Each page is filtered by MatchesSearchParameters, so it may add fewer than a page of
			// results. With Offset 10 and Count 5, pages are fetched until 15 matches exist. A
			// window of 0 fetches nothing.
			while (results.Count < (searchParameters.Offset + searchParameters.Count))
			{
                var found = await ((TeamleaderAddin)addin).Client.ListContacts(searchParameters.Others, searchTerm, page++, ApiClient.MAX_PAGE_SIZE).ConfigureAwait(false);

                results.AddRange(found.Where(r => r.MatchesSearchParameters(searchParameters)));
                // A page shorter than MAX_PAGE_SIZE is treated as the last one.
                if (found.Length < ApiClient.MAX_PAGE_SIZE) break;
            }
            return results.Skip(searchParameters.Offset).Take(searchParameters.Count).ToArray();
        }

        public override AddressBookRecord CreateAbrFromEntity(ICrmAddin addin, CrmEntity entity)
        {
            var contact = entity as ContactEntity;
            // The record id is only built when the contact has an id, and is null for an unsaved
            // contact.
            var addressBookRecordId = !String.IsNullOrEmpty(contact.GetId()) ? TeamleaderAddin.ConstructId(contact.WebUrl, this.ApiResource, contact.GetId()) : null;

            // Every descriptor yields a field. Its value comes from the custom field whose
            // definition id matches the stripped descriptor id, and is null when there is no match
            // or no CustomFields.
            var customFieldFields =
                from desc in this.CustomPhoneFieldDescriptors
                let val = contact.CustomFields?.Select(o => (o as JObject)?.ToObject<DefinitionValueTuple>()).Where(cf => cf != null)?.FirstOrDefault(def => def.Definition.Id == desc.Id.Substring(desc.Id.IndexOf('-') + 1))?.Value
                select new AddressBookField(desc, val);

            return new AddressBookRecord(
                addin.FindAddressBookRecordTypeById(this.ApiResource),
                addressBookRecordId,
                contact.GetABFields().Concat(customFieldFields).ToArray());
        }

        public override async Task<IEnumerable<CrmEntity>> ListAsync(ICrmAddin addin, DateTime modifiedAfterUtc, int start, int count, CancellationToken cancellationToken)
        {
            // Turns the start offset into a 1-based page number: start 40 with count 20 gives page
            // 3.
            return await ((TeamleaderAddin)addin).Client.ListContacts(null, null, start / count + 1, count).ConfigureAwait(false);
        }

        public override async Task<CrmEntity> GetAsync(ICrmAddin addin, string id, bool withPictures)
        {
            return await ((TeamleaderAddin)addin).Client.GetContactAsync(id).ConfigureAwait(false);
        }

        public override CrmEntity CreateEmptyEntity()
        {
            return new ContactEntity();
        }

        public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr)
        {
            var result = new ContactEntity(abr);

            // Only phone fields whose descriptor is in CustomPhoneFieldDescriptors become custom
            // fields, carrying the stripped id and a FixTel value. All other phone fields are
            // dropped from this list.
            var customFields = abr
                .GetFields(FieldWellKnownName.Phone)
                .Select(f => new IdValueTuple
                {
                    Id = this.CustomPhoneFieldDescriptors.Any(cfd => cfd.Id == f.Descriptor.Id) ? f.Descriptor.Id.Substring(f.Descriptor.Id.IndexOf('-') + 1) : null,
                    Value = TeamleaderAddin.FixTel((string)f.Value)
                })
                .Where(v => v.Id != null)
                .ToArray();

            // CustomFields is left as the constructor set it when no custom phone matched.
            if (customFields.Length > 0)
                result.CustomFields = customFields;

            return result;
        }
    }
}
