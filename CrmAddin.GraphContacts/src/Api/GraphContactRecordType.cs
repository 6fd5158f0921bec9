/*
 * Maps Microsoft Graph contact JSON to and from address book records for one contact folder, whose
 * folder id is this type's Id, and searches that folder. Single-valued properties go through
 * PropertyToDescriptorMap. The phone and email lists are spread into numbered descriptors by
 * DynamicDescriptorDefinitions when reading, and GetJsonFromAddressBookRecord gathers them back
 * into arrays when writing. SearchAsync either fetches one contact by the serialized
 * GraphContactId that GetAbrIdFromJson produces, or builds an OData filter and pages through the
 * addin client's results. In that second case it keeps only records that pass
 * MatchesSearchParameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.GraphContacts.Api
{
    class GraphContactRecordType : CrmRecordType
    {
        /// <summary>
        /// Showing a record and creating phone activities are reported as unsupported for Graph
        /// contacts, so callers that check these flags won't offer those actions.
        /// </summary>
        public override bool SupportsShowRecord => false;

        public override bool SupportsCreatePhoneActivity => false;

        public override bool SupportsCreatePhoneActivityAndShow => false;

        internal static string SingularName => "Contact";

        internal static string PluralName => SingularName + "s";

        public GraphContactRecordType(GraphContactsAddin addin, string id, string name, CrmRelatedRecordType[] related)
            : base(addin, id, name, true, false, related)
        {
        }

        /// <summary>
        /// A renamed copy of the phone descriptor gives mobilePhone its own entry, because
        /// ToDictionary in DescriptorToPropertyMap throws if two kept entries share a descriptor
        /// value.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone
            .CloneWithNewName("Mobile");

        /// <summary>
        /// This $select list is sent with search, delta and create requests, so any property that
        /// the maps below read must be listed here to come back in that JSON.
        /// </summary>
        internal static string SelectFields = "id, displayName, companyName, department, jobTitle, mobilePhone, " +
            "personalNotes, businessHomePage, categories, emailAddresses, businessPhones, homePhones, businessAddress";

        /// <summary>
        /// The mapping of Graph property names to address book descriptors.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>
            {
                { "displayName", AddressBookFieldDescriptor.ContactName },
                { "companyName", AddressBookFieldDescriptor.CompanyName },
                { "department", AddressBookFieldDescriptor.Department },
                { "jobTitle", AddressBookFieldDescriptor.JobTitle },
                { "personalNotes", AddressBookFieldDescriptor.Notes },
                { "businessHomePage", AddressBookFieldDescriptor.Website },
                { "mobilePhone", Mobile },
                { "businessAddress.street", AddressBookFieldDescriptor.Street },
                { "emailAddresses[0].address", AddressBookFieldDescriptor.Email }
            };

        /// <summary>
        /// The reverse of the single-valued mappings above; the lists are written by GetJsonFromAddressBookRecord.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap => PropertyToDescriptorMap.Where(p => !p.Key.Contains("[")).ToDictionary(p => p.Value, p => p.Key);

        /// <summary>
        /// Each list element becomes its own descriptor based on BaseDescriptor, with @(index) and
        /// @(value) filled in per element. The resulting ids carry the Business_Phone_ or
        /// Home_Phone_ prefixes that GetJsonFromAddressBookRecord later sorts by.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } =
            new List<DynamicDescriptorDefinition>
            {
                new DynamicDescriptorDefinition { Selector = "businessPhones[*]", AbfdIdExpression = "Business_Phone_@(index)", AbfValueExpression = "@(value)", BaseDescriptor = AddressBookFieldDescriptor.Phone },
                new DynamicDescriptorDefinition { Selector = "homePhones[*]", AbfdIdExpression = "Home_Phone_@(index)", AbfValueExpression = "@(value)", BaseDescriptor = AddressBookFieldDescriptor.Phone },
                new DynamicDescriptorDefinition { Selector = "emailAddresses[*].address", AbfdIdExpression = "Email_@(index)", AbfValueExpression = "@(value)", BaseDescriptor = AddressBookFieldDescriptor.Email }
            };

        /// <summary>
        /// Records must carry ContactName, which comes from displayName.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
            {
                AddressBookFieldDescriptor.ContactName
            };

        /// <summary>
        /// The record id is JSON text holding the Graph id, this type's Id as the folder and the
        /// email addresses, so SearchAsync can deserialize it and fetch the same contact. A missing
        /// or empty Graph id gives null.
        /// </summary>
        public override string GetAbrIdFromJson(JObject json)
        {
            var id = (string)json["id"];

            if (string.IsNullOrEmpty(id)) return null;

            // The array is empty when the contact has no emailAddresses, because SelectTokens then
            // yields nothing.
            var emails = json.SelectTokens("emailAddresses[*].address").Select(t => (string)t).ToArray();

            return JsonConvert.SerializeObject(new GraphContactId
            {
                EmailAddresses = emails,
                FolderId = Id,
                Id = id
            });
        }

        public override JObject GetJsonFromAddressBookRecord(AddressBookRecord abr)
        {
            // The base call writes only the single-valued mapped properties. The three lists are
            // rebuilt here because DescriptorToPropertyMap drops the indexed email entry and the
            // numbered phones have no fixed mapping.
            var json = base.GetJsonFromAddressBookRecord(abr);

            var businessPhones = new JArray();
            var homePhones = new JArray();
            var emailAddresses = new JArray();

            foreach (var field in abr.GetFields(FieldWellKnownName.Phone))
            {
                if (!(field.Value is string number)) continue;
                // Only descriptor ids containing '#' can be sorted, and the segment after the
                // first '#' names the list. For example, an id ending in '#Home_Phone_1' sends its
                // number to homePhones, while a phone whose segment matches neither prefix lands
                // in neither array.
                if (string.IsNullOrEmpty(number) || field.Descriptor.Id.IndexOf('#') == -1) continue;

                switch (field.Descriptor.Id.Split('#')[1])
                {
                    case string n when n.StartsWith("Business_Phone_"):
                        businessPhones.Add(number);
                        break;
                    case string n when n.StartsWith("Home_Phone_"):
                        homePhones.Add(number);
                        break;
                }
            }

            // Every non-empty email, whatever its descriptor, becomes an object with an address
            // property, in the order GetFields returns them.
            foreach (var field in abr.GetFields(FieldWellKnownName.Email))
            {
                if (!(field.Value is string email) || string.IsNullOrEmpty(email)) continue;

                emailAddresses.Add(new JObject(new JProperty("address", email)));
            }

            // The arrays are added even when empty, so the JSON always carries all three lists. No
            // map entry targets these names, which matters because JObject.Add throws on a
            // duplicate property.
            json.Add(new JProperty("businessPhones", businessPhones));
            json.Add(new JProperty("homePhones", homePhones));
            json.Add(new JProperty("emailAddresses", emailAddresses));

            return json;
        }

        /// <summary>
        /// Only the first non-empty criterion is used, in this order: email, phone digits, names,
        /// places, other terms. When none is set the result is an empty string. Single quotes are
        /// doubled to fit inside OData string literals, so O'Neil becomes O''Neil.
        /// </summary>
        private static string BuildODataFilter(SearchParameters searchParameters)
        {
            var fullName = string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim()).Replace("'", "''");
            var address = string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim()).Replace("'", "''");
            var otherMatches = string.Join(" ", searchParameters.Others.SelectNonEmptyAndTrim()).Replace("'", "''");

            var filterBuilder = new StringBuilder();
            if (!string.IsNullOrEmpty(searchParameters.EmailAddress)) // search on email exactly
            {
                filterBuilder.AppendFormat("emailAddresses/any(e: e/address eq '{0}')", searchParameters.EmailAddress.Replace("'", "''"));
            }
            else if (!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits))
            {
                // Only the SafeRight(2) part of the digits goes into contains, so these hits are
                // loose and SearchAsync narrows them with MatchesSearchParameters.
                var digits = searchParameters.TelephoneNumber.SearchDigits.SafeRight(2);
                filterBuilder.AppendFormat("businessPhones/any(t: contains(t, '{0}')) or ", digits)
                    .AppendFormat("homePhones/any(t: contains(t, '{0}')) or ", digits)
                    .AppendFormat("contains(mobilePhone, '{0}')", digits);
            }
            else if (!string.IsNullOrEmpty(fullName))
            {
                // The whole space-joined name must appear as one substring of displayName or
                // companyName.
                filterBuilder.AppendFormat("contains(displayName, '{0}') or ", fullName)
                    .AppendFormat("contains(companyName, '{0}')", fullName);
            }
            else if (!string.IsNullOrEmpty(address))
            {
                filterBuilder.AppendFormat("contains(businessAddress/street, '{0}') or ", address)
                    .AppendFormat("contains(businessAddress/postalCode, '{0}')", address);
            }
            else if (!string.IsNullOrEmpty(otherMatches))
            {
                filterBuilder.AppendFormat("contains(personalNotes, '{0}')", otherMatches);
            }

            return filterBuilder.ToString();
        }

        /// <summary>
        /// With an Id, this fetches the single contact that Id names, returning nothing when it
        /// belongs to another folder. Otherwise it collects matches page by page until Offset +
        /// Count are held or no next link remains. For example, Offset 10 and Count 5 stop at 15
        /// records, and the first ten are included in the returned list.
        /// </summary>
        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var client = ((GraphContactsAddin)Addin).Client;
            var results = new List<AddressBookRecord>();

            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                var parsed = JsonConvert.DeserializeObject<GraphContactId>(searchParameters.Id);
                if (parsed.FolderId != Id) return results;

                var json = await client.GetContactAsync(parsed.FolderId, parsed.Id).ConfigureAwait(false);
                if (json != null)
                {
                    results.Add(GetAddressBookRecordFromJson(json));
                }

                return results;
            }

            var odata = BuildODataFilter(searchParameters);
            // No criterion produced a filter, so no request is sent.
            if (odata.Length == 0) return results;

            var response = await client.SearchContactsAsync(Id, odata).ConfigureAwait(false);

            while (results.Count < searchParameters.Offset + searchParameters.Count) // Retrieve multiple pages
            {
                foreach (var obj in response.Value)
                {
                    var match = GetAddressBookRecordFromJson(obj);
                    if (match.MatchesSearchParameters(searchParameters, AddressBookRecordExtensions.NameMatchFlags.All))
                    {
                        results.Add(match);
                    }

                    // Stopping mid-page means later items on that page are never converted or
                    // tested.
                    if (results.Count >= (searchParameters.Offset + searchParameters.Count)) break;
                }

                // NextLink continues the same filtered query, and GetNextAsync refreshes the token
                // before each page.
                if (response.NextLink == null || results.Count >= (searchParameters.Offset + searchParameters.Count)) break;
                response = await client.GetNextAsync(response.NextLink).ConfigureAwait(false);
            }

            return results;
        }

        /// <summary>
        /// For ContactType, the categories array at the property path is joined with ", ", so
        /// ["Client","VIP"] gives "Client, VIP". For Picture, the result is a relative Graph path
        /// to the contact's photo rather than image data. Every other descriptor falls through to
        /// the base.
        /// </summary>
        public override object GetFieldValue(AddressBookFieldDescriptor descriptor, string property, JObject json)
        {
            if (descriptor == AddressBookFieldDescriptor.ContactType)
            {
                var cats = json.SelectToken(property).ToObject<string[]>();
                return string.Join(", ", cats);
            }
            else if (descriptor == AddressBookFieldDescriptor.Picture)
            {
                return string.Format("me/contacts/{0}/photo/$value", json["id"]);
            }

            return base.GetFieldValue(descriptor, property, json);
        }
    }
}
