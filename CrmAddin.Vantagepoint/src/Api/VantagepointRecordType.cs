/*
 * Provides the shared search and field mapping for Vantagepoint record types, using the API client
 * taken from the add-in. A search either fetches one record by its Id or turns the search
 * parameters into LIKE filters on the mapped fields. It then pages through the client's search and
 * keeps only the JSON records that still match the parameters. Notes and picture values are
 * adjusted before the base class maps them.
 */
namespace CrmAddin.Vantagepoint.Api
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using CrmAddin.Common;
    using Newtonsoft.Json.Linq;
    using IXRIRIX.Common;
    using IXRIRIX.Common.Core;
    using IXRIRIX.Common.CrmAddin;
    using IXRIRIX.Common.Extensions;
    using IXRIRIX.Common.Logging;

    internal abstract class VantagepointRecordType : CrmRecordType
    {
        /// <summary>
        /// Only used with Contains to pick which mapped fields get the place filter, so the
        /// repeated names have no effect.
        /// </summary>
        protected static readonly FieldWellKnownName[] PlaceFieldWellKnownNames =
        {
                    FieldWellKnownName.Address, FieldWellKnownName.Address, FieldWellKnownName.Building,
                    FieldWellKnownName.Street, FieldWellKnownName.Street, FieldWellKnownName.Street,
                    FieldWellKnownName.Street, FieldWellKnownName.City, FieldWellKnownName.County,
                    FieldWellKnownName.State, FieldWellKnownName.Country,
                    FieldWellKnownName.PostalCode
                };

        protected readonly VantagepointApiClient _client;

        protected VantagepointRecordType(
            VantagepointAddin addin,
            string id,
            string name)
            : base(addin, id, name)
        {
            _client = addin.Client;
        }

        /// <summary>
        /// Search requests every mapped property plus the two date columns.
        /// </summary>
        internal virtual string[] FieldList => PropertyToDescriptorMap.Keys.Concat(new[] { "ModDate", "CreateDate" }).ToArray();

        protected abstract AddressBookRecordExtensions.NameMatchFlags NameMatchFlags { get; }

        protected override AddressBookField GetAddressBookField(AddressBookFieldDescriptor descriptor, object value)
        {
            // A picture value of the string "0" becomes a field with a null value instead of going
            // through the base mapping.
            if (descriptor == AddressBookFieldDescriptor.Picture && "0".Equals(value))
            {
                return new AddressBookField(descriptor, null);
            }

            if (descriptor == AddressBookFieldDescriptor.Notes && value is string notes && !string.IsNullOrEmpty(notes))
            {
                // Non-empty notes are stored as the plain text taken from their HTML.
                HtmlHelper.TryGetTextFromHtml(notes, out string plainText);
                return new AddressBookField(descriptor, plainText);
            }

            return base.GetAddressBookField(descriptor, value);
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            // Passing a null phone token sends the search to the places or names branches.
            return await SearchAsync(searchParameters, null).ConfigureAwait(false);
        }

        public async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters, string telSearchToken = null)
        {
            var addressBookRecords = new List<AddressBookRecord>();
            // An Id overrides every other criterion, and the result holds at most one record.
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                // An Id without a colon leaves only one element and is not fetched.
                var id = searchParameters.Id.Split(':');
                // The Id must round-trip through this type's IdFormat, so Ids that belong to
                // another record type are skipped. For example, if IdFormat were "T:{0}", the Id
                // "T:42" gives "42", which formats back to "T:42".
                if (id.Length > 1 && string.Format(IdFormat, id[1]).Equals(searchParameters.Id))
                {
                    var result = await _client.GetRecordAsync($"{Id}/{id[1]}").ConfigureAwait(false);
                    // Only the first element of the response is mapped.
                    addressBookRecords.Add(GetAddressBookRecordFromJson((JObject)result[0]));
                }

                return addressBookRecords;
            }

            var filters = new List<Filter>();
            // A phone token takes precedence over places and names, and is matched with OR against
            // every phone-typed field.
            if (!string.IsNullOrEmpty(telSearchToken))
            {
                var telFields = DescriptorToPropertyMap.Where(kvp => kvp.Key.FieldType == FieldType.Phone).Select(kvp => kvp.Value);
                if (telFields.Any())
                {
                    filters.AddRange(telFields.Select(field => new Filter { Name = field, Operator = "LIKE", Value = telSearchToken, Condition = "OR" }));
                }
            }
            else if (searchParameters.Places.SelectNonEmptyAndTrim().Any())
            {
                // All places are joined into one string, which is matched with OR against each
                // mapped place field.
                var address = string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim());
                filters.AddRange(DescriptorToPropertyMap.Where(kvp => PlaceFieldWellKnownNames.Contains(kvp.Key.WellKnownName))
                    .Select(kvp => new Filter { Name = kvp.Value, Operator = "LIKE", Value = address, Condition = "OR" }));
            }
            else
            {
                if (searchParameters.Names.SelectNonEmptyAndTrim().Any())
                {
                    // The contact name field is preferred, with the company name as a fallback.
                    // Each name adds an AND filter on that one field.
                    if (DescriptorToPropertyMap.TryGetValue(AddressBookFieldDescriptor.ContactName, out var nameField) ||
                        DescriptorToPropertyMap.TryGetValue(AddressBookFieldDescriptor.CompanyName, out nameField))
                    {
                        filters.AddRange(searchParameters.Names.SelectNonEmptyAndTrim().Select(n => new Filter { Name = nameField, Operator = "LIKE", Value = n, Condition = "AND" }));
                    }
                }

                if (!string.IsNullOrEmpty(searchParameters.EmailAddress) &&
                    DescriptorToPropertyMap.TryGetValue(AddressBookFieldDescriptor.Email, out var emailField))
                {
                    filters.Add(new Filter { Name = emailField, Operator = "LIKE", Value = searchParameters.EmailAddress, Condition = "AND" });
                }

                // The other terms are joined and matched only against notes.
                var others = string.Join(" ", searchParameters.Others.SelectNonEmptyAndTrim());
                if (!string.IsNullOrEmpty(others) && DescriptorToPropertyMap.TryGetValue(AddressBookFieldDescriptor.Notes, out var notesField))
                {
                    filters.Add(new Filter { Name = notesField, Operator = "LIKE", Value = others, Condition = "AND" });
                }
            }

            // When no filters apply, no request is sent.
            if (filters.Count == 0)
            {
                Logger.Warning($"No relevant {Name} fields available for search. Results will contain no {Name} records.", nameof(SearchAsync));
                return addressBookRecords;
            }

            // Each request asks for Offset plus Count rows. With Offset 10 and Count 5 that is 15,
            // and no rows are skipped here.
            int maxResults = searchParameters.Offset + searchParameters.Count;
            int page = 1;
            while (addressBookRecords.Count < maxResults)
            {
                var records = await _client.SearchAsync(Id, FieldList, filters.ToArray(), maxResults, page++, IdProperty).ConfigureAwait(false);
                // Records that fail the finer match are dropped, so a full page can add fewer
                // records and lead to a request for the next page.
                addressBookRecords.AddRange(records.Select(t => GetAddressBookRecordFromJson((JObject)t)).Where(abr => abr.MatchesSearchParameters(searchParameters, NameMatchFlags)));
                // A page shorter than the requested size is treated as the last one. Whole pages
                // are added, so the list can grow past maxResults.
                if (records.Count < maxResults)
                {
                    break;
                }
            }

            return addressBookRecords;
        }
    }
}
