/*
 * Maps Zendesk Sell lead records to address-book records and runs lead searches over them.
 * GetQueryParameters builds a first-page query from names, email and places. DoSearchesAsync
 * awaits all searches and converts their items, keeping those that match the search and have an
 * unseen id. It follows next-page links until Count plus Offset records are gathered or no pages
 * remain. A lead's company name is its own 'organization_name' property, so no second request is
 * needed. Its 'status' is read into the contact-type field but not written back.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using CrmAddin.Zendesk.Sell.Auth;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Zendesk.Sell.Api
{
    /// <inheritdoc />
    internal class LeadRecordType : ZendeskSellRecordType
    {
        internal static string SingularName { get { return "Lead"; } }
        internal static string PluralName { get { return SingularName + "s"; } }

        /// <summary>
        /// A descriptor built from Phone under the name Mobile, so 'mobile' and 'phone' map to
        /// different keys in the maps below.
        /// </summary>
        internal readonly static AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");

        /// <inheritdoc />
        protected override string IdFormat { get { return "leads/{0}"; } }

        /// <inheritdoc />
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>
            {
                { "address.line1",       AddressBookFieldDescriptor.Street },
                { "address.city",        AddressBookFieldDescriptor.City },
                { "address.state",       AddressBookFieldDescriptor.State },
                { "address.postal_code", AddressBookFieldDescriptor.PostalCode },
                { "address.country",     AddressBookFieldDescriptor.Country },
                { "first_name",          AddressBookFieldDescriptor.FirstName },
                { "last_name",           AddressBookFieldDescriptor.LastName },
                { "organization_name",   AddressBookFieldDescriptor.CompanyName },
                { "title",               AddressBookFieldDescriptor.JobTitle },
                { "email",               AddressBookFieldDescriptor.Email },
                { "phone",               AddressBookFieldDescriptor.Phone },
                { "fax",                 AddressBookFieldDescriptor.Fax },
                { "mobile",              Mobile },
                { "description",         AddressBookFieldDescriptor.Notes },
                { "website",             AddressBookFieldDescriptor.Website },
                { "status",              AddressBookFieldDescriptor.ContactType }
            };

        /// <inheritdoc />
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>
            {
                { AddressBookFieldDescriptor.Street,      "address.line1" },
                { AddressBookFieldDescriptor.City,        "address.city" },
                { AddressBookFieldDescriptor.State,       "address.state" },
                { AddressBookFieldDescriptor.PostalCode,  "address.postal_code" },
                { AddressBookFieldDescriptor.Country,     "address.country" },
                { AddressBookFieldDescriptor.FirstName,   "first_name" },
                { AddressBookFieldDescriptor.LastName,    "last_name" },
                { AddressBookFieldDescriptor.CompanyName, "organization_name" },
                { AddressBookFieldDescriptor.JobTitle,    "title" },
                { AddressBookFieldDescriptor.Email,       "email" },
                { AddressBookFieldDescriptor.Phone,       "phone" },
                { AddressBookFieldDescriptor.Fax,         "fax" },
                { Mobile,                                 "mobile" },
                { AddressBookFieldDescriptor.Notes,       "description" },
                { AddressBookFieldDescriptor.Website,     "website" },
            };

        /// <inheritdoc cref="ZendeskSellRecordType" />
        /// <param name="addin">The addin object.</param>
        /// <param name="customPhoneFieldNames">Names of custom properties of type 'Phone', if any.</param>
        public LeadRecordType(ZendeskSellAddin addin, IEnumerable<string> customPhoneFieldNames)
            : base(addin, customPhoneFieldNames, "leads", SingularName, canCreate: true)
        { }

        /// <inheritdoc />
        protected override NameValueCollection GetQueryParameters(SearchParameters searchParameters)
        {
            // Same first-page query as for contacts: 100 items per page, sorted by id, with later
            // pages reached through next-page links.
            NameValueCollection query = HttpUtility.ParseQueryString("");
            query["page"] = "1";
            query["per_page"] = "100";
            query["sort_by"] = "id";

            IEnumerable<string> nameParts = searchParameters.Names.SelectNonEmptyAndTrim();
            string combinedNameQuery = string.Join(" ", nameParts);
            // Example: Names ["Jane", "Doe"] give first_name="Jane", last_name="Doe" and
            // organization_name="Jane Doe". A name term can therefore also match a lead's company.
            // First and Last read the raw Names list.
            if (!string.IsNullOrEmpty(combinedNameQuery))
            {
                query["inclusive"] = "false"; // 'OR' semantic instead of 'AND'
                query["first_name"] = searchParameters.Names.First();
                query["last_name"] = searchParameters.Names.Last();
                query["organization_name"] = combinedNameQuery;
            }

            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                // The email filter is added whether or not a name filter was set.
                query["email"] = searchParameters.EmailAddress;
            }

            string combinedPlaceQuery = string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim());
            // The joined place string is sent to city, postal_code, country and state alike, e.g.
            // "Berlin" fills all four.
            if (!string.IsNullOrEmpty(combinedPlaceQuery))
            {
                query["inclusive"] = "false"; // 'OR' semantic instead of 'AND'
                query["address[city]"] = combinedPlaceQuery;
                query["address[postal_code]"] = combinedPlaceQuery;
                query["address[country]"] = combinedPlaceQuery;
                query["address[state]"] = combinedPlaceQuery;
            }

            return query;
        }

        /// <inheritdoc />
        protected override async Task<IEnumerable<AddressBookRecord>> DoSearchesAsync(
            Task<CollectionResponse>[] searchTasks, SearchParameters searchParameters)
        {
            List<AddressBookRecord> results = new List<AddressBookRecord>();
            HashSet<long> recordIds = new HashSet<long>();

            // The initial searches run in parallel, and their items are merged in response order.
            CollectionResponse[] responses = await Task.WhenAll(searchTasks).ConfigureAwait(false);
            // Collects Offset records as well as Count, e.g. Count 10 and Offset 5 stop at 15
            // results.
            while (results.Count < searchParameters.Count + searchParameters.Offset)
            {
                // get items from all responses
                IEnumerable<JObject> records = responses.SelectMany(r => r.Items).Select(i => i.Data);
                // for each item returned by the search ...
                foreach (JObject json in records)
                {
                    // ... translate it to an AddressBookRecord ...
                    AddressBookRecord abr = GetAddressBookRecordFromJson(json);
                    // ... that matches the search parameters ...
                    if (abr.MatchesSearchParameters(searchParameters))
                    {
                        // ... and ensure it isn't returned already
                        long thisId = (long)json["id"];
                        // The same lead can be returned by several searches or pages, and only its
                        // first occurrence is kept.
                        if (!recordIds.Contains(thisId))
                        {
                            recordIds.Add(thisId);
                            results.Add(abr);
                            if (results.Count >= searchParameters.Count + searchParameters.Offset)
                            {
                                // Returns at once with the bound reached, without processing the
                                // rest of the batch or requesting more pages.
                                return results;
                            }
                        }
                    }
                }

                // fetch more pages if needed and if possible
                searchTasks = responses
                    .Select(r => r.Meta.Links.NextPage)
                    .Where(link => !string.IsNullOrEmpty(link))
                    .Select(link => _zendesk.Client.GetNextPageAsync(link))
                    .ToArray();
                // No search has a next-page link left, so fewer results than requested may be
                // returned.
                if (searchTasks.Length == 0)
                {
                    break;
                }

                Logger.Info($"Getting next page of {searchTasks.Length} searches...");
                // Only searches that still have a next page are requested again, in parallel.
                responses = await Task.WhenAll(searchTasks).ConfigureAwait(false);
            }

            // Reached when the pages run out before Count plus Offset matching leads were found.
            return results;
        }
    }
}
