/*
 * Base for the Gripp record types. It works out which Gripp properties to search for each kind of
 * term, and it runs address book searches against Gripp. SearchAsync looks at the id, email,
 * phone, name, place and other terms in that order. Once a kind of term has more than one field,
 * its filters replace the earlier ones, later kinds are skipped, and each filter is sent as its
 * own paged request. With single fields, all filters go into one search call instead. Inactive
 * records are filtered out unless the settings include them, and every row must also pass
 * MatchesSearchParameters locally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Gripp
{
    internal abstract partial class GrippRecordType : CrmRecordType
    {
        /// <summary>
        /// These three have no setter and are never assigned, so they stay false.
        /// </summary>
        public override bool SupportsShowRecordInEditMode { get; }
        public override bool SupportsCreatePhoneActivityAndShow { get; }
        public override bool SupportsCreatePhoneActivityAndEdit { get; }

        /// <summary>
        /// Ids take the form of the type id, a colon and the record id, for example employee:42.
        /// </summary>
        protected override string IdFormat => Id + ":{0}";
        /// <summary>
        /// The constructor assigns these field lists. A subclass override of any of them replaces
        /// what is read, as the employee type does for email and address.
        /// </summary>
        protected virtual string[] AddressFieldNames { get; }
        protected virtual string[] EmailFieldNames { get; }
        protected virtual string[] PhoneFieldNames { get; }
        protected virtual string[] NameFieldNames { get; }
        protected virtual string[] OtherFieldNames { get; }
        /// <summary>
        /// Never assigned here, so this holds the enum's default unless a subclass overrides it.
        /// </summary>
        protected virtual AddressBookRecordExtensions.NameMatchFlags NameMatchFlags { get; }
        protected override string IdProperty { get; }

        protected GrippRecordType(GrippAddin addin, string id, string name, bool supportsAdd = false, bool supportsMultipleAddressBooks = false, bool alwaysFetchDetails = true)
            : base(addin, id, name, supportsAdd, false, addin.AllRelatedRecordTypes)
        {
            IdProperty = "id";
            // The fields searched for each kind of term, by what the record type maps them to.
            string[] Fields(Func<AddressBookFieldDescriptor, bool> kind) => PropertyToDescriptorMap.Where(p => kind(p.Value)).Select(p => p.Key).ToArray();
            EmailFieldNames = Fields(d => d.WellKnownName == FieldWellKnownName.Email);
            PhoneFieldNames = Fields(d => d.WellKnownName == FieldWellKnownName.Phone);
            NameFieldNames = Fields(d => AddressBookRecordExtensions.NameFieldNames.Contains(d.WellKnownName));
            AddressFieldNames = Fields(d => AddressBookRecordExtensions.AddressFieldNames.Contains(d.WellKnownName));
            OtherFieldNames = Fields(d => AddressBookRecordExtensions.OtherFieldNames.Contains(d.WellKnownName));
        }

        protected virtual int GetRecordIdFromAbrId(string abrId)
        {
            // Parses everything after the first colon, so employee:42 gives 42. With no colon, the
            // whole id is parsed.
            var position = abrId.IndexOf(':');
            if (int.TryParse(abrId.Substring(position + 1), out var recordId)) return recordId;

            throw new FormatException($"Address book record id is not in the expected format. Id: {abrId}.");
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var matchesFound = false;

            var filters = new List<Api.Filter>();

            // An id of this type narrows the search to one record. The filter is kept only if no
            // later term clears the list.
            if ((searchParameters.Id?.StartsWith($"{Id}:") == true))
                filters.Add(new Api.Filter($"{Id}.id", "equals", GetRecordIdFromAbrId(searchParameters.Id)));

            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                // Wrapping in % makes the like filter match the address anywhere in the field.
                var value = $"%{searchParameters.EmailAddress}%";
                // With several email fields, the search switches to one request per field, drops
                // any id filter and skips all later terms.
                if (EmailFieldNames.Length > 1)
                {
                    matchesFound = true;
                    filters.Clear();
                }
                foreach (var fieldName in EmailFieldNames)
                    filters.Add(new Api.Filter($"{Id}.{fieldName}", "like", value));
            }

            if (!matchesFound)
            {
                if (!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits))
                {
                    // The digits are joined with %, so any formatting between them still matches.
                    // For example, digits 123 become %1%2%3%.
                    var value = "%" + string.Join("%", searchParameters.TelephoneNumber.SearchDigits.ToCharArray()) + "%";
                    if (PhoneFieldNames.Length > 1)
                    {
                        matchesFound = true;
                        filters.Clear();
                    }
                    foreach (var fieldName in PhoneFieldNames)
                        filters.Add(new Api.Filter($"{Id}.{fieldName}", "like", value));
                }
            }

            // Names are trimmed, blank ones dropped, and each is wrapped in %. The query is lazy
            // and is evaluated again on each use.
            var names = searchParameters.Names.SelectNonEmptyAndTrim().Select(n => $"%{n}%");

            if (!matchesFound && names.Any())
            {
                if (NameFieldNames.Length > 1)
                {
                    matchesFound = true;
                    filters.Clear();
                    // order by length descending and take only the first one
                    names = names.OrderByDescending(n => n.Length).Take(1);
                }

                // With a single name field, every name adds its own filter. With several fields,
                // only the longest name is used, once per field.
                foreach (var name in names)
                {
                    foreach (var fieldName in NameFieldNames)
                        filters.Add(new Api.Filter($"{Id}.{fieldName}", "like", name));
                }
            }

            var places = searchParameters.Places.SelectNonEmptyAndTrim().Select(p => $"%{p}%");

            if (!matchesFound && places.Any())
            {
                if (AddressFieldNames.Length > 1)
                {
                    matchesFound = true;
                    filters.Clear();
                    // order by length descending and take only the first one
                    places = places.OrderByDescending(n => n.Length).Take(1);
                }
                foreach (var place in places)
                {
                    foreach (var fieldName in AddressFieldNames)
                        filters.Add(new Api.Filter($"{Id}.{fieldName}", "like", place));
                }
            }

            // All other terms are trimmed and joined into one phrase, so the terms a and b become
            // %a b%.
            var other = string.Join(" ", searchParameters.Others.SelectNonEmptyAndTrim());

            if (!matchesFound && !string.IsNullOrEmpty(other))
            {
                if (OtherFieldNames.Length > 1)
                {
                    matchesFound = true;
                    filters.Clear();
                }
                other = $"%{other}%";
                foreach (var fieldName in OtherFieldNames)
                    filters.Add(new Api.Filter($"{Id}.{fieldName}", "like", other));
            }

            var results = new Dictionary<string, AddressBookRecord>();

            // With no usable term, nothing is requested and the result is empty.
            if (filters.Count > 0)
            {
                if (matchesFound)
                {
                    var requests = new Dictionary<int, Api.GetRequest>(filters.Count);
                    // Every request starts at 0 with pages of 250, ordered by id. Each request
                    // gets its own Options only when it moves to a later page.
                    var options = new Api.Options(0, 250, $"{Id}.id");

                    for (var i = 0; i < filters.Count; i++)
                    {
                        // Each request carries exactly one term filter, plus the active filter
                        // unless inactive records are included.
                        var subFilters = ((GrippAddin)Addin).Settings.IncludeInactive ? new[] { filters[i] }
                            : new[] { new Api.Filter($"{Id}.active", "equals", true), filters[i] };

                        requests[i] = new Api.GetRequest(i, Id, subFilters, options);
                    }

                    // Rounds continue until every request is exhausted or enough records are
                    // gathered. With Offset 20 and Count 10, gathering stops at 30.
                    while ((requests.Count > 0) && (results.Count < searchParameters.Offset + searchParameters.Count))
                    {
                        var responses = await ((GrippAddin)Addin).Client.PostRequestsAsync<Api.ListResult>(requests.Values.ToArray()).ConfigureAwait(false);
                        foreach (var response in responses)
                        {
                            foreach (var row in response.Result.Rows)
                            {
                                var abr = GetAddressBookRecordFromJson(row);
                                // A record found through several field requests is kept only once,
                                // and only if it matches locally.
                                if (!results.ContainsKey(abr.Id)
                                    && abr.MatchesSearchParameters(searchParameters, NameMatchFlags))
                                {
                                    results[abr.Id] = abr;
                                }

                                // Skip paging records we won't return.
                                if (results.Count >= (searchParameters.Offset + searchParameters.Count))
                                    return results.Values;
                            }

                            if (response.Result.MoreItemsInCollection)
                                requests[response.Id].Options = new Api.Options(response.Result.NextStart, 250, $"{Id}.id");
                            else
                                requests.Remove(response.Id);
                        }
                    }
                }
                else
                {
                    if (!((GrippAddin)Addin).Settings.IncludeInactive)
                        filters.Add(new Api.Filter($"{Id}.active", "equals", true));

                    // One call fetches up to Offset plus Count rows, starting at 0 and ordered by
                    // id.
                    var response = await ((GrippAddin)Addin).Client.SearchAsync(Id, 0, searchParameters.Offset + searchParameters.Count, $"{Id}.id", filters.ToArray()).ConfigureAwait(false);

                    foreach (var row in response.Rows)
                    {
                        var abr = GetAddressBookRecordFromJson(row);
                        
                        // Rows are rechecked locally, so the result can hold fewer records than
                        // were fetched.
                        if (abr.MatchesSearchParameters(searchParameters, NameMatchFlags))
                            results[abr.Id] = abr;
                    }
                }
            }

            return results.Values;
        }

        public override JObject GetJsonFromAddressBookRecord(AddressBookRecord abr)
        {
            var json = base.GetJsonFromAddressBookRecord(abr);

            // Every record written to Gripp is marked active.
            json["active"] = true;

            return json;
        }
    }
}
