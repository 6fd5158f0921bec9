/*
 * Maps Freshdesk contacts to and from address-book records and answers address-book searches
 * against the Freshdesk API. SearchAsync takes one of three paths: a direct lookup for ids of the
 * form contacts/<id>, an autocomplete name search through SearchByNameAsync, or a paged filter
 * query built by GetQueries and BuildQuery. Each path turns contact JSON into records through the
 * base class's GetAddressBookRecordFromJson, guided by the property maps declared here.
 * GetAddressBookField is overridden so that avatar URLs become downloads. The owning addin's
 * settings (ContactState, GetCompanyNames, GetExtraData) decide whether extra per-contact and
 * per-company requests are made.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Freshdesk.Api
{
    internal class ContactRecordType : CrmRecordType
    {
        /// <summary>
        /// Phone descriptor cloned under the name Mobile, so the mobile and phone properties land
        /// in separate fields while keeping phone handling.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");

        /// <summary>
        /// The addin cast to its Freshdesk type; its Client and Settings back every request and
        /// every option check below.
        /// </summary>
        private readonly FreshdeskAddin _freshdesk;

        internal static string SingularName => "Contact";

        internal static string PluralName => SingularName + "s";

        /// <summary>
        /// Record ids are the contact id prefixed with contacts/, which SearchAsync and
        /// SearchByNameAsync strip with Substring(9), nine being the length of that prefix.
        /// </summary>
        protected override string IdFormat => "contacts/{0}";

        protected override bool IncludeDynamicFieldsInEmptyRecord => false;

        /// <summary>
        /// JSON property paths read into fields; avatar.avatar_url is a nested path, and company_id
        /// first fills the company field with an id that GetByIdAsync or SearchByNameAsync may
        /// replace with a name.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>
            {
                { "address", AddressBookFieldDescriptor.Address },
                { "name", AddressBookFieldDescriptor.ContactName },
                { "company_id", AddressBookFieldDescriptor.CompanyName },
                { "description", AddressBookFieldDescriptor.Notes },
                { "email", AddressBookFieldDescriptor.Email },
                { "job_title", AddressBookFieldDescriptor.JobTitle },
                { "mobile", Mobile },
                { "phone", AddressBookFieldDescriptor.Phone },
                { "avatar.avatar_url", AddressBookFieldDescriptor.Picture }
            };

        /// <summary>
        /// Reverse direction of the map above; it has no Picture entry, so the avatar has no
        /// property name here.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>
            {
                { AddressBookFieldDescriptor.Address, "address" },
                { AddressBookFieldDescriptor.ContactName, "name" },
                { AddressBookFieldDescriptor.CompanyName, "company_id" },
                { AddressBookFieldDescriptor.Notes, "description" },
                { AddressBookFieldDescriptor.Email, "email" },
                { AddressBookFieldDescriptor.JobTitle, "job_title" },
                { Mobile, "mobile" },
                { AddressBookFieldDescriptor.Phone, "phone" },
            };

        /// <summary>
        /// Turns each element of the other_emails array into an extra Email field whose id carries
        /// the element's index.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } =
            new List<DynamicDescriptorDefinition>
            {
                new DynamicDescriptorDefinition
                {
                    AbfdIdExpression = "Email_@(index)",
                    AbfValueExpression = "@(value)",
                    BaseDescriptor = AddressBookFieldDescriptor.Email,
                    Selector = "other_emails[*]",
                }
            };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
            new[] { AddressBookFieldDescriptor.ContactName, };

        public ContactRecordType(ICrmAddin addin, RelatedDataRecordType[] relatedTypes = null)
            : base(addin, "contacts", SingularName, true, false, relatedTypes, false)
        {
            // When addin is not a FreshdeskAddin this is null, and every member that reads
            // _freshdesk then throws a NullReferenceException.
            _freshdesk = addin as FreshdeskAddin;
        }

        /// <summary>
        ///     Gets the contact by id with all properties.
        /// </summary>
        /// <param name="id">The identifier.</param>
        private async Task<AddressBookRecord> GetByIdAsync(string id, string forceCompanyName = null)
        {
            JObject contact =
                await _freshdesk.Client.GetContactAsync(id, _freshdesk.Settings.ContactState).ConfigureAwait(false);
            // A null contact yields a null record, which SearchAsync skips.
            if (contact == null)
            {
                return null;
            }

            AddressBookRecord abr = GetAddressBookRecordFromJson(contact);
            long? contactCompany = (long?)contact["company_id"];
            // && binds tighter than ||, so company data is filled when the contact has a company
            // and GetCompanyNames is on, or whenever a non-empty forceCompanyName is given.
            if (contactCompany.HasValue
                && _freshdesk.Settings.GetCompanyNames
                || !string.IsNullOrEmpty(forceCompanyName))
            {
                if (forceCompanyName == null)
                {
                    // Reached only with forceCompanyName null, which by the condition above means
                    // contactCompany has a value; a null company JSON leaves CompanyName null.
                    JObject company = await _freshdesk.Client.GetCompanyAsync(contactCompany).ConfigureAwait(false);
                    abr.CompanyName = (string)company?["name"];
                }
                else
                {
                    abr.CompanyName = forceCompanyName;
                }
            }

            return abr;
        }

        /// <summary>
        /// On the filter path at most Count + Offset records are returned; the id and name paths
        /// return whatever they find that matches.
        /// </summary>
        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            // Any non-blank place or other term is rejected before a request is made, since only
            // names, email and telephone are searched.
            if ((searchParameters.Places?.Any(p => !string.IsNullOrWhiteSpace(p)) == true)
                || (searchParameters.Others?.Any(o => !string.IsNullOrWhiteSpace(o)) == true))
            {
                throw new UserFriendlyException(
                    "Freshdesk can only be searched by Name, Email Address, or Telephone Number");
            }

            var results = new List<AddressBookRecord>();
            // Non-blank names are trimmed and joined with spaces, e.g. [" Ann ", "", "Lee"]
            // becomes "Ann Lee"; null Names gives an empty string.
            string name = string.Join(" ",
                searchParameters.Names?.Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.Trim())
                ?? Enumerable.Empty<string>());
            // An id search takes precedence over names and filters, and only ids with the
            // contacts/ prefix are looked up, e.g. contacts/42 fetches contact 42.
            if (!string.IsNullOrEmpty(searchParameters.Id) && searchParameters.Id.StartsWith("contacts/", StringComparison.Ordinal))
            {
                AddressBookRecord record = await GetByIdAsync(searchParameters.Id.Substring(9), null).ConfigureAwait(false);
                if (record != null)
                {
                    results.Add(record);
                }
            }
            else if (!string.IsNullOrEmpty(name))
            {
                Logger.Info("Doing name search");
                // Autocomplete hits are checked against all search parameters, so a name hit with
                // a different email or number is dropped.
                foreach (AddressBookRecord record in await SearchByNameAsync(name).ConfigureAwait(false))
                {
                    if (record.MatchesSearchParameters(searchParameters))
                    {
                        results.Add(record);
                    }
                }
            }
            else
            {
                Logger.Info("Doing filter query");
                // With no telephone or email the term list is empty and the query holds only the
                // contact-state filter, if any.
                string[] queries = GetQueries(searchParameters);
                var queryString = BuildQuery(queries);
                // At most pages 1 to 10 are fetched, and a page with fewer than 30 matches is
                // taken as the last.
                int page = 1;
                while (page < 11)
                {
                    JObject jResults = await _freshdesk.Client.ContactsSearchAsync(queryString, page).ConfigureAwait(false);
                    var matches = (JArray)jResults["results"];
                    foreach (JObject contact in matches)
                    {
                        AddressBookRecord record = GetAddressBookRecordFromJson(contact);
                        // The company name embedded in the search result is used, or an empty
                        // string when absent, so matching and the optional refetch see a value.
                        record.CompanyName = (((string)contact.SelectToken("company.name")) ?? "");
                        if (record.MatchesSearchParameters(searchParameters))
                        {
                            if (_freshdesk.Settings.GetExtraData)
                            {
                                // With GetExtraData the full contact is refetched, passing the
                                // known company name so GetByIdAsync skips the company request
                                // when that name is non-empty.
                                record = await GetByIdAsync((string)contact["id"], record.CompanyName).ConfigureAwait(false);
                            }
                            results.Add(record);
                            // Stops as soon as Count + Offset matches exist, e.g. Count 10 and
                            // Offset 20 returns after the 30th match.
                            if (results.Count == searchParameters.Count + searchParameters.Offset)
                            {
                                return results;
                            }
                        }
                    }

                    if (matches.Count < 30)
                    {
                        break;
                    }

                    page++;
                }
            }

            return results;
        }

        /// <summary>
        /// Builds one filter term per supplied criterion: the telephone number in three formats
        /// against both phone and mobile, and the email as an exact term.
        /// </summary>
        private static string[] GetQueries(SearchParameters searchParameters)
        {
            var filters = new List<string>();
            if (searchParameters.TelephoneNumber is { })
            {
                filters.Add($"(phone:\"{searchParameters.TelephoneNumber.DialString}\" OR phone:\"{searchParameters.TelephoneNumber.E164}\" OR phone:\"{searchParameters.TelephoneNumber.DisplayTel}\" OR mobile:\"{searchParameters.TelephoneNumber.DialString}\" OR mobile:\"{searchParameters.TelephoneNumber.E164}\" OR mobile:\"{searchParameters.TelephoneNumber.DisplayTel}\")");
            }

            if (!string.IsNullOrWhiteSpace(searchParameters.EmailAddress))
            {
                filters.Add($"(email:\"{searchParameters.EmailAddress}\")");
            }

            return filters.ToArray();
        }

        /// <summary>
        /// Wraps the terms in double quotes, prefixes an active:true or active:false filter for
        /// Verified or Unverified contact states, and joins terms with AND while keeping the text
        /// within 512 characters.
        /// </summary>
        private string BuildQuery(string[] queryTerms)
        {
            const int maxLength = 512;
            const string termSeparator = " AND ";
            const int termSeparatorLength = 5;
            var query = new StringBuilder("\"", maxLength);
            switch (_freshdesk.Settings.ContactState)
            {
                case ContactState.Verified:
                    query.Append("(active:true) AND ");
                    break;

                case ContactState.Unverified:
                    query.Append("(active:false) AND ");
                    break;
            }

            for (int i = 0; i < queryTerms.Length; i++)
            {
                // A term that would reach 512 characters is skipped, not truncated, and later
                // shorter terms may still fit.
                if ((queryTerms[i].Length + query.Length) >= maxLength)
                {
                    continue;
                }

                query.Append(queryTerms[i]);
                // Stops when no room remains for another separator.
                if (query.Length > (maxLength - termSeparatorLength))
                {
                    break;
                }

                query.Append(termSeparator);
            }

            if (query.Length >= termSeparatorLength
                && query.ToString(query.Length - termSeparatorLength, termSeparatorLength)
                == termSeparator)
            {
                query = query.Remove(query.Length - termSeparatorLength, termSeparatorLength);
            }

            return query.Append('"').ToString();
        }

        /// <summary>
        /// Uses autocomplete for a light first set of records, then, if GetCompanyNames or
        /// GetExtraData is set, refetches every contact and resolves company ids to names with one
        /// request per distinct company.
        /// </summary>
        private async Task<IEnumerable<AddressBookRecord>> SearchByNameAsync(string name)
        {
            var results = new List<AddressBookRecord>();
            JObject[] contacts = await _freshdesk.Client.ContactsAutoCompleteAsync(name).ConfigureAwait(false);
            // Autocomplete supplies only these fields; the company field starts null and the
            // avatar goes through the override below.
            results.AddRange(contacts.Select(contact => new AddressBookRecord(
                this,
                string.Format(IdFormat, (string)contact[IdProperty]),
                new AddressBookField(AddressBookFieldDescriptor.ContactName, (string)contact["name"]),
                new AddressBookField(AddressBookFieldDescriptor.Phone, (string)contact["phone"]),
                new AddressBookField(Mobile, (string)contact["mobile"]),
                GetAddressBookField(AddressBookFieldDescriptor.Picture, (string)contact["avatar"]),
                new AddressBookField(AddressBookFieldDescriptor.CompanyName, null)
            )));

            if (_freshdesk.Settings.GetCompanyNames || _freshdesk.Settings.GetExtraData)
            {
                // Add extra data from each contact
                async Task<AddressBookRecord> GetContactRecord(AddressBookRecord record)
                {
                    try
                    {
                        // Strips the contacts/ prefix again; on any failure the light autocomplete
                        // record is kept.
                        JObject contact = await _freshdesk.Client.GetContactAsync(record.Id.Substring(9), _freshdesk.Settings.ContactState).ConfigureAwait(false);
                        AddressBookRecord result = GetAddressBookRecordFromJson(contact);
                        if (_freshdesk.Settings.GetCompanyNames)
                        {
                            long? contactCompany = (long?)contact["company_id"];
                            if (contactCompany.HasValue)
                            {
                                // Stores the numeric company id in the company field for now;
                                // SetAbrCompany replaces it with the name.
                                result.SetValue(FieldWellKnownName.CompanyName, contactCompany.Value);
                            }
                        }
                        return result;
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex);
                        return record;
                    }
                }

                Logger.Info($"Getting extra data of {results.Count} contacts...");
                // One contact request per record runs concurrently, and WhenAll keeps the input
                // order.
                AddressBookRecord[] refinedResults = await Task.WhenAll(results.Select(GetContactRecord)).ConfigureAwait(false);
                results.Clear();
                results.AddRange(refinedResults);

                // Populate company names
                long[] companyIds = results
                    .Where(abr => abr.CompanyName != null)
                    .Select(abr => abr.GetValue<long>(FieldWellKnownName.CompanyName)).Distinct().ToArray();
                // Concurrent dictionary because the company requests below complete concurrently
                // and each adds its own entry.
                var companyNames = new ConcurrentDictionary<long, string>();

                async Task GetCompanyName(long id)
                {
                    try
                    {
                        string companyName = (string)(await _freshdesk.Client.GetCompanyAsync(id).ConfigureAwait(false))["name"];
                        companyNames.TryAdd(id, companyName);
                    }
                    catch (Exception ex)
                    {
                        // A failed company request only logs, leaving that id absent so
                        // SetAbrCompany clears the company field.
                        Logger.Exception(ex);
                    }
                }

                Logger.Info($"Getting {companyIds.Length} company name(s)...");
                await Task.WhenAll(companyIds.Select(GetCompanyName)).ConfigureAwait(false);

                void SetAbrCompany(AddressBookRecord abr)
                {
                    long companyId = abr.GetValue<long>(FieldWellKnownName.CompanyName);
                    // A company id of 0 leaves the record unchanged.
                    if (companyId != 0)
                    {
                        if (companyNames.TryGetValue(companyId, out string companyName))
                        {
                            abr.CompanyName = companyName;
                        }
                        else
                        {
                            Logger.Warning($"Could not find company with id {companyId}");
                            abr.CompanyName = null;
                        }
                    }
                }
                Logger.Info($"Replacing {companyNames.Count} company id(s) with company name(s) in {results.Count} contact(s)...");
                // Each record is updated by one worker; companyNames is only read at this stage.
                Parallel.ForEach(results, SetAbrCompany);
            }

            return results;
        }

        protected override AddressBookField GetAddressBookField(AddressBookFieldDescriptor descriptor, object value)
        {
            // Only an absolute URL string is treated as an avatar; other values, including null,
            // take the base handling.
            if (descriptor == AddressBookFieldDescriptor.Picture
                && Uri.TryCreate(value as string, UriKind.Absolute, out Uri uri))
            {
                // The field holds the task returned by DownloadAvatarAsync without awaiting it, or
                // null when GetExtraData is off, so avatars are downloaded only with that setting.
                return new AddressBookField(descriptor, _freshdesk.Settings.GetExtraData
                    ? _freshdesk.Client.DownloadAvatarAsync(uri)
                    : null);
            }

            return base.GetAddressBookField(descriptor, value);
        }
    }
}
