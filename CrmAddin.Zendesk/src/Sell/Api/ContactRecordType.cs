/*
 * Maps Zendesk Sell contact records, which can be people or organizations, to address-book
 * records, and runs contact searches over them. GetQueryParameters builds the first-page query.
 * DoSearchesAsync then pages through every search response, keeping matching records with unseen
 * ids until Count plus Offset are held. For a person, GetFieldValue and GetAddressBookField first
 * store the numeric contact_id of its organization in the company-name field. That id is replaced
 * by a name from organizations seen in the same search, or else from one batched lookup in
 * PopulateRemainingCompanyNames. GetByIdAsync does a single lookup for one record.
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
    internal class ContactRecordType : ZendeskSellRecordType
    {
        internal static string SingularName { get { return "Contact"; } }
        internal static string PluralName { get { return SingularName + "s"; } }

        /// <summary>
        /// A descriptor built from Phone under the name Mobile, so the 'mobile' property gets its
        /// own key in both maps below instead of sharing the Phone descriptor.
        /// </summary>
        internal readonly static AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");

        /// <inheritdoc />
        protected override string IdFormat { get { return "contacts/{0}"; } }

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
                { "name",                AddressBookFieldDescriptor.CompanyName },
                { "title",               AddressBookFieldDescriptor.JobTitle },
                { "email",               AddressBookFieldDescriptor.Email },
                { "phone",               AddressBookFieldDescriptor.Phone },
                { "fax",                 AddressBookFieldDescriptor.Fax },
                { "mobile",              Mobile },
                { "description",         AddressBookFieldDescriptor.Notes },
                { "website",             AddressBookFieldDescriptor.Website },
                { "is_organization",     AddressBookFieldDescriptor.ContactType },
            };

        /// <inheritdoc />
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>
            {
                { AddressBookFieldDescriptor.Street,     "address.line1" },
                { AddressBookFieldDescriptor.City,       "address.city" },
                { AddressBookFieldDescriptor.State,      "address.state" },
                { AddressBookFieldDescriptor.PostalCode, "address.postal_code" },
                { AddressBookFieldDescriptor.Country,    "address.country" },
                { AddressBookFieldDescriptor.FirstName,  "first_name" },
                { AddressBookFieldDescriptor.LastName,   "last_name" },
                { AddressBookFieldDescriptor.CompanyName,"name" },
                { AddressBookFieldDescriptor.JobTitle,   "title" },
                { AddressBookFieldDescriptor.Email,      "email" },
                { AddressBookFieldDescriptor.Phone,      "phone" },
                { AddressBookFieldDescriptor.Fax,        "fax" },
                { Mobile,                                "mobile" },
                { AddressBookFieldDescriptor.Notes,      "description" },
                { AddressBookFieldDescriptor.Website,    "website" },
            };

        /// <inheritdoc cref="ZendeskSellRecordType" />
        /// <param name="addin">The addin object.</param>
        /// <param name="customPhoneFieldNames">Names of custom properties of type 'Phone', if any.</param>
        public ContactRecordType(ZendeskSellAddin addin, IEnumerable<string> customPhoneFieldNames)
            : base(addin, customPhoneFieldNames, "contacts", SingularName, canCreate: true)
        { }

        /// <inheritdoc />
        protected override NameValueCollection GetQueryParameters(SearchParameters searchParameters)
        {
            // Starts from an empty collection from HttpUtility.ParseQueryString, whose ToString
            // yields a URL-encoded query string. It asks for the first page of 100 items sorted by
            // id; DoSearchesAsync follows next-page links for the rest.
            NameValueCollection query = HttpUtility.ParseQueryString("");
            query["page"] = "1";
            query["per_page"] = "100";
            query["sort_by"] = "id";

            IEnumerable<string> nameParts = searchParameters.Names.SelectNonEmptyAndTrim();
            // Example: Names ["Jane", "Doe"] give name="Jane Doe", first_name="Jane" and
            // last_name="Doe". A single name "Jane" sets both first_name and last_name to "Jane".
            // First and Last read the raw Names list, not the trimmed parts.
            string combinedNameQuery = string.Join(" ", nameParts);
            if (!string.IsNullOrEmpty(combinedNameQuery))
            {
                query["inclusive"] = "false"; // 'OR' semantic instead of 'AND'
                query["name"] = combinedNameQuery;
                query["first_name"] = searchParameters.Names.First();
                query["last_name"] = searchParameters.Names.Last();
            }

            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                // The email filter is added whether or not a name filter was set.
                query["email"] = searchParameters.EmailAddress;
            }

            // The same joined place string goes into all four address filters, so one term can
            // match any of them. For example, Places ["Berlin"] sets city, postal_code, country
            // and state all to "Berlin".
            string combinedPlaceQuery = string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim());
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
        /// <remarks>If the record is of type 'Contact', we additionally request the owner organization, so
        /// that we can populate its name in it.</remarks>
        internal override async Task<AddressBookRecord> GetByIdAsync(string id)
        {
            // The base lookup may return null, in which case no organization request is made and
            // null is returned.
            AddressBookRecord abr = await base.GetByIdAsync(id).ConfigureAwait(false);
            if (abr != null)
            {
                AddressBookField companyNameField = abr.GetFields(FieldWellKnownName.CompanyName).FirstOrDefault();
                if (companyNameField != null)
                {
                    Int64 objectValue = 0;
                    // For a person, GetAddressBookField stores the organization id as a long here.
                    // For an organization it stores a string name, so only the numeric case needs
                    // a second request.
                    if (companyNameField.Value is Int64)
                    {
                        objectValue = (Int64)companyNameField.Value;
                        JToken companyNameToken;
                        // Organizations are themselves contacts with is_organization set, so the
                        // owner is fetched under the contacts resource by its id.
                        JObject organization = await _zendesk.Client.GetRecordAsync($"contacts/{objectValue}").ConfigureAwait(false);
                        // Only a non-empty string name replaces the value; otherwise the company
                        // field keeps the numeric id.
                        if (organization.TryGetValue("name", out companyNameToken) &&
                            companyNameToken.Type == JTokenType.String &&
                            !string.IsNullOrEmpty((string)companyNameToken))
                        {
                            abr.CompanyName = (string)companyNameToken;
                        }
                    }
                }
            }

            return abr;
        }

        /// <inheritdoc />
        protected override async Task<IEnumerable<AddressBookRecord>> DoSearchesAsync(
            Task<CollectionResponse>[] searchTasks, SearchParameters searchParameters)
        {
            List<AddressBookRecord> results = new List<AddressBookRecord>();
            // Ids already returned. The same contact can come back from several searches or pages,
            // and only its first occurrence is kept.
            HashSet<long> recordIds = new HashSet<long>();
            // keep a mapping from organization id to their name, so that we can get the names of
            // the contacts' organizations
            Dictionary<long, string> orgNames = new Dictionary<long, string>();

            // All initial searches run in parallel, and their items are merged in response order.
            CollectionResponse[] responses = await Task.WhenAll(searchTasks).ConfigureAwait(false);
            // Collects Offset records as well as Count, e.g. Count 10 and Offset 20 stop the loop
            // at 30 results.
            while (results.Count < searchParameters.Count + searchParameters.Offset)
            {
                // get items from all responses
                IEnumerable<JObject> records = responses.SelectMany(r => r.Items).Select(i => i.Data);
                AddRecordsToResults(
                    searchParameters, records, results, recordIds, orgNames);

                // Checked before building next-page requests, so no further page is requested once
                // enough records are held.
                if (results.Count >= searchParameters.Count + searchParameters.Offset)
                {
                    break;
                }

                // fetch more pages if needed and if possible
                searchTasks = responses
                    .Select(r => r.Meta.Links.NextPage)
                    .Where(link => !string.IsNullOrEmpty(link))
                    .Select(link => _zendesk.Client.GetNextPageAsync(link))
                    .ToArray();
                // No search has a next-page link left, so fewer than Count plus Offset results are
                // returned.
                if (searchTasks.Length == 0)
                {
                    break;
                }

                Logger.Info($"Getting next page of {searchTasks.Length} searches...");
                // Only searches that still have a next page are requested again, in parallel;
                // exhausted searches drop out of later rounds.
                responses = await Task.WhenAll(searchTasks).ConfigureAwait(false);
            }

            // Persons whose organization did not appear before them in a batch still hold a
            // numeric id at this point. They are resolved first from the cache and then with one
            // request for the ids that remain.
            var neededOrgIds = PopulateCompanyNamesFromCache(results, orgNames);
            if (neededOrgIds.Any())
            {
                Logger.Info($"Getting names of {neededOrgIds.Count()} organizations...");
                await PopulateRemainingCompanyNames(results, neededOrgIds).ConfigureAwait(false);
            }

            return results;
        }

        /// <summary>
        /// Converts, filters and de-duplicates one batch of JSON items, in order. It fills orgNames
        /// with each organization's own name and reuses that name for persons that come after their
        /// organization. It stops as soon as Count plus Offset results exist.
        /// </summary>
        private void AddRecordsToResults(SearchParameters searchParameters, IEnumerable<JObject> records,
            List<AddressBookRecord> results, HashSet<long> contactIds, Dictionary<long, string> orgNames)
        {
            // for each item returned by the search ...
            foreach (JObject jsonRecord in records)
            {
                // ... translate it to an AddressBookRecord ...
                AddressBookRecord abr = GetAddressBookRecordFromJson(jsonRecord);
                // ... that matches the search parameters ...
                if (abr.MatchesSearchParameters(searchParameters))
                {
                    // ... and ensure it isn't returned already
                    long thisId = (long)jsonRecord["id"];
                    if (!contactIds.Contains(thisId))
                    {
                        contactIds.Add(thisId);
                        // if the record is of type Contact, we can get its organization's name from
                        // one of the previous records which is of type Organization
                        if (!(bool)jsonRecord["is_organization"])
                        {
                            JToken ownerIdToken = jsonRecord["contact_id"];
                            // A missing or non-integer contact_id becomes 0, which
                            // PopulateCompanyNamesFromCache also treats as no organization.
                            long ownerId = ownerIdToken.Type == JTokenType.Integer ? (long)ownerIdToken : 0L;
                            string cachedOrgName;
                            // Only an organization seen earlier in this or a previous batch can
                            // supply the name here. Other persons keep the numeric id for the
                            // later pass.
                            if (orgNames.TryGetValue(ownerId, out cachedOrgName) && !string.IsNullOrEmpty(cachedOrgName))
                            {
                                Logger.Trace($"Using the cached name of organization {ownerId} ({cachedOrgName}) for {abr.Id} ({abr.ContactName})");
                                abr.CompanyName = cachedOrgName;
                            }
                        }
                        else
                        {
                            // Caches the organization under its own id. An empty name is stored
                            // too, but every lookup ignores it.
                            orgNames[thisId] = abr.CompanyName;
                        }

                        results.Add(abr);

                        // Leaves the rest of the batch unprocessed; DoSearchesAsync checks the
                        // same bound and stops paging.
                        if (results.Count >= searchParameters.Count + searchParameters.Offset)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the organization ids still unresolved after using the cache, in result order. An
        /// id appears once for each person that needs it, so shared organizations repeat.
        /// </summary>
        internal static IEnumerable<long> PopulateCompanyNamesFromCache(IEnumerable<AddressBookRecord> results,
            Dictionary<long, string> orgNamesCache)
        {
            List<long> result = new List<long>();
            foreach (AddressBookRecord abr in results)
            {
                // "Contact" is the type GetAddressBookField gives records whose is_organization is
                // false, so organizations are skipped.
                if (abr.ContactType == "Contact")
                {
                    object companyNameValue = abr.GetFields(FieldWellKnownName.CompanyName).FirstOrDefault()?.Value;
                    // Only a company value that is still a long is an organization id waiting for
                    // a name.
                    if (companyNameValue is long)
                    {
                        long ownerId = (long)companyNameValue;
                        // An id of 0 means the person has no organization, so nothing is looked
                        // up.
                        if (ownerId != 0L)
                        {
                            string cachedOrgName;
                            if (orgNamesCache.TryGetValue(ownerId, out cachedOrgName) && !string.IsNullOrEmpty(cachedOrgName))
                            {
                                Logger.Trace($"Using the cached name of organization {ownerId} ({cachedOrgName}) for {abr.Id} ({abr.ContactName})");
                                abr.CompanyName = cachedOrgName;
                            }
                            else
                            {
                                result.Add(ownerId);
                            }
                        }
                    }
                }
            }

            return result;
        }

        internal async Task PopulateRemainingCompanyNames(IEnumerable<AddressBookRecord> results, IEnumerable<long> neededOrgIds)
        {
            // All needed organizations are requested at once, sorted by id. For example, ids 5 and
            // 9 become ids=5,9. Only the items of this single response are used.
            NameValueCollection queryString = HttpUtility.ParseQueryString("sort_by=id");
            queryString["ids"] = string.Join(",", neededOrgIds);
            CollectionResponse response = await _zendesk.Client.GetRecordsAsync("contacts", queryString).ConfigureAwait(false);
            // Maps each returned organization's id to its name, for lookup by the persons below.
            Dictionary<long, string> idsToNames = response
                .Items
                .ToDictionary(org => (long)org.Data["id"], org => (string)org.Data["name"]);

            foreach (AddressBookRecord abr in results)
            {
                if (abr.ContactType == "Contact")
                {
                    object companyNameValue = abr.GetFields(FieldWellKnownName.CompanyName).FirstOrDefault()?.Value;
                    if (companyNameValue is long)
                    {
                        long orgId = (long)companyNameValue;
                        if (orgId != 0L)
                        {
                            string orgName;
                            // An organization that was not returned, or has an empty name, gets a
                            // warning and an empty company name, so the numeric id is not left in
                            // the field.
                            if (idsToNames.TryGetValue(orgId, out orgName) && !string.IsNullOrEmpty(orgName))
                            {
                                abr.CompanyName = orgName;
                            }
                            else
                            {
                                Logger.Warning($"Failed to retrieve name of organization {orgId} for {abr.Id} ({abr.ContactName})");
                                abr.CompanyName = "";
                            }
                        }
                    }
                }
            }
        }

        /// <inheritdoc />
        public override object GetFieldValue(AddressBookFieldDescriptor descriptor, string property,
            JObject json)
        {
            // For an organization, the company name is its own mapped 'name' property. For a
            // person, the raw contact_id token is returned, and GetAddressBookField turns it into
            // a long id.
            if (descriptor == AddressBookFieldDescriptor.CompanyName)
            {
                JToken isOrganizationVal;
                // A missing or non-boolean is_organization counts as a person.
                if (json.TryGetValue("is_organization", out isOrganizationVal) &&
                    isOrganizationVal.Type == JTokenType.Boolean &&
                    (bool)isOrganizationVal)
                {
                    //Its a organization record the from a contcat search so return the company name
                    return base.GetFieldValue(descriptor, property, json);
                }
                else
                {
                    // the way to get the contact's 'company name' is to us its 'contact_id' property as a
                    // pointer to the actual organization record, which holds the organization's name
                    return json["contact_id"];
                }
            }

            return base.GetFieldValue(descriptor, property, json);
        }

        /// <inheritdoc />
        protected override AddressBookField GetAddressBookField(AddressBookFieldDescriptor descriptor, object value)
        {
            // is_organization text "true" becomes "Organisation" and "false" becomes "Contact",
            // which is the value the company-name passes test. Anything else gives a null type.
            // ContactType has no entry in DescriptorToPropertyMap, so it is read but never written
            // back.
            if (descriptor == AddressBookFieldDescriptor.ContactType)
            {
                string str = value as string;
                Boolean isOrg;
                if (str != null && Boolean.TryParse(str, out isOrg))
                {
                    return new AddressBookField(descriptor, isOrg ? "Organisation" : "Contact");
                }

                return new AddressBookField(descriptor, null);
            }
            else if (descriptor == AddressBookFieldDescriptor.CompanyName)
            {
                // A non-empty string is an organization's own name. Otherwise an integer JValue is
                // kept as a long id. Anything else, including a null contact_id, gives a null
                // company value.
                string str = value as string;
                if (str != null && !string.IsNullOrEmpty(str))
                {
                    // Its an organization rercord so just return the company name
                    return new AddressBookField(descriptor, str);
                }
                else
                {
                    // the JSON 'contact_id' property is a pointer to a different record which
                    // holds the actual organization name, so we only store that pointer which
                    // will be filled in later.
                    JValue jval = value as JValue;
                    if (jval != null && jval.Type == JTokenType.Integer)
                    {
                        return new AddressBookField(descriptor, (long)jval);
                    }
                    return new AddressBookField(descriptor, null);
                }
            }

            return base.GetAddressBookField(descriptor, value);
        }
    }
}
