/*
 * Maps Capsule parties (people and organisations) to and from address book records and searches
 * them. When writing, a record with no first or last name becomes an organisation, while any other
 * record becomes a person whose company name is nested under "organisation". Reading reverses this
 * by checking the JSON "type" property. Search fetches a single party directly when an Id is
 * given. Otherwise it builds one free-text query from the first non-blank criterion and requests
 * the page that holds the offset.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.CapsuleCrm.Api
{
    internal class CapsulePartyRecordType : CrmRecordType
    {
        private readonly CapsuleCrmAddin _capsule;

        public override bool SupportsShowRecordInEditMode => true;

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; }
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; }
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; }
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; }

        public override void EnsureRequiredFieldsAreSet(AddressBookRecord abr)
        {
            // Passes when either a company name or a last name is present; a first name alone does
            // not satisfy this check.
            if (string.IsNullOrEmpty(abr.CompanyName) && string.IsNullOrEmpty(abr.LastName))
            {
                throw new UserFriendlyException("Company name, first name, or last name is required.");
            }
        }

        public override JObject GetJsonFromAddressBookRecord(AddressBookRecord abr)
        {
            var j = base.GetJsonFromAddressBookRecord(abr);

            // An organisation has no person fields, so they are dropped and the base output's
            // "name" property stays at the top level.
            if (string.IsNullOrEmpty(abr.FirstName) && string.IsNullOrEmpty(abr.LastName))
            {
                j["type"] = "organisation";
                j.Remove("firstName");
                j.Remove("lastName");
                j.Remove("title");
            }
            else
            {
                j["type"] = "person";
                // For a person, "name" is moved into a nested object, e.g. {"name":"Acme"} becomes
                // {"organisation":{"name":"Acme"}}.
                j["organisation"] = new JObject(j.Property("name"));
                j.Remove("name");
            }

            return j;
        }

        public override object GetFieldValue(AddressBookFieldDescriptor descriptor, string property, JObject json)
        {
            // Any other type value, including a missing one, is read as a person.
            bool isOrganisation = "organisation".Equals((string) json["type"]);

            if (descriptor.WellKnownName == FieldWellKnownName.CompanyName)
            {
                // This mirrors GetJsonFromAddressBookRecord: the company name is top-level "name"
                // for organisations and "organisation.name" for people.
                return isOrganisation ? ((string) ((JToken) json).SelectToken("name")) : ((string) ((JToken) json).SelectToken("organisation.name"));
            }
            else if (isOrganisation &&
                   (descriptor.WellKnownName == FieldWellKnownName.Title || descriptor.WellKnownName == FieldWellKnownName.FirstName ||
                    descriptor.WellKnownName == FieldWellKnownName.LastName))
            {
                // Person-only fields read as empty for organisations even if the JSON carries
                // them.
                return null;
            }
            else if (descriptor.WellKnownName == FieldWellKnownName.Type)
            {
                return isOrganisation ? "Organisation" : "Person";
            }
            else
            {
                var res = base.GetFieldValue(descriptor, property, json);
                // A picture value that parses as an absolute URI is replaced by the result of
                // GetAvatarAsync; any other value is returned unchanged.
                if (descriptor.WellKnownName == FieldWellKnownName.PictureURI && res is string url && Uri.TryCreate(url, UriKind.Absolute, out var uri))
                {
                    return CapsuleAvatarDownloader.GetAvatarAsync(uri);
                }

                return res;
            }
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var q = "";

            // An Id skips every other criterion and yields exactly one record.
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                var json = await _capsule.Client.GetPartyAsync(searchParameters.Id).ConfigureAwait(false);
                return new[] {GetAddressBookRecordFromJson(json)};
            }

            // Criteria are tried in this order and only the first usable one forms the query, e.g.
            // with both an email and names set, only the email is searched.
            if (!string.IsNullOrWhiteSpace(searchParameters.EmailAddress))
            {
                q = searchParameters.EmailAddress;
            }
            else if (!string.IsNullOrWhiteSpace(searchParameters.TelephoneNumber?.SearchDigits))
            {
                q = searchParameters.TelephoneNumber.SearchDigits;
            }
            else if (searchParameters.Names?.Any(n => !string.IsNullOrWhiteSpace(n)) == true)
            {
                // Name parts are joined with spaces into a single query string.
                q = string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim());
            }
            else if (searchParameters.Places?.Any(p => !string.IsNullOrWhiteSpace(p)) == true)
            {
                q = string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim());
            }
            else if (searchParameters.Others?.Any(o => !string.IsNullOrWhiteSpace(o)) == true)
            {
                q = string.Join(" ", searchParameters.Others.SelectNonEmptyAndTrim());
            }
            else if (!string.IsNullOrWhiteSpace(searchParameters.Query))
            {
                q = searchParameters.Query;
            }

            // With no usable criterion, no request is made and the result is empty.
            if (string.IsNullOrWhiteSpace(q)) return Enumerable.Empty<AddressBookRecord>();
            var results = new List<AddressBookRecord>();

            // Converts the offset to a 1-based page with integer division, e.g. Offset 50 and
            // Count 25 give page 3, and Offset 30 gives page 2, the page holding that offset.
            var page = searchParameters.Offset / searchParameters.Count + 1;
            var response = await _capsule.Client.SearchPartiesAsync(q, page, searchParameters.Count).ConfigureAwait(false);
            // AddRange enumerates the Select at once, so the pictureURL edits happen within this
            // call.
            results.AddRange(response["parties"].Select(j =>
            {
                if (!searchParameters.WithPictures)
                {
                    // Clears pictureURL on the party JSON before mapping when pictures were not
                    // requested.
                    j["pictureURL"] = null;
                }

                return GetAddressBookRecordFromJson(j);
            }));

            return results;
        }
    }
}
