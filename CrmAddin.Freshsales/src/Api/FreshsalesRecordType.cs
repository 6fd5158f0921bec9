/*
 * Turns address-book search parameters into Freshsales filtered-search requests and maps the
 * returned JSON into AddressBookRecords. Subclasses supply the resource type and the properties
 * searched for email, name and phone, and the constructor appends the shared field maps to the
 * base class collections. SearchAsync either fetches one record by a prefixed id or builds a list
 * of filter rules. When a telephone number is given, it runs one request per phone property in
 * parallel, each with the shared rules plus one phone rule. Every request writes into one
 * concurrent dictionary keyed by record id, so repeats collapse, and the records come back in
 * ascending id order.
 */
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Freshsales.Api
{
    internal abstract class FreshsalesRecordType : CrmRecordType
    {
        internal abstract string ResourceType { get; }
        /// <summary>
        /// By default the pop path is the record type's own Id.
        /// </summary>
        internal virtual string PopPath => Id;
        internal virtual string IncludeResources { get; }
        /// <summary>
        /// Record ids have the form "&lt;type Id&gt;/&lt;record id&gt;": for type Id "X" and record
        /// 42 this gives "X/42", which SearchAsync splits apart again.
        /// </summary>
        protected override string IdFormat => Id + "/{0}";
        protected abstract string EmailSearchProperty { get; }
        protected abstract string NameSearchProperty { get; }
        protected abstract string[] PhoneSearchProperties { get; }
        /// <summary>
        /// Maps Freshsales JSON properties to address-book fields. The avatar and recent_note
        /// entries have no counterpart in the reverse map below, so Picture and Notes exist only in
        /// this direction.
        /// </summary>
        private Dictionary<string, AddressBookFieldDescriptor> BasePropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>
                {
                    { "address", AddressBookFieldDescriptor.Street },
                    { "city", AddressBookFieldDescriptor.City },
                    { "state", AddressBookFieldDescriptor.State },
                    { "zipcode", AddressBookFieldDescriptor.PostalCode },
                    { "country", AddressBookFieldDescriptor.Country },
                    { "avatar", AddressBookFieldDescriptor.Picture },
                    { "recent_note", AddressBookFieldDescriptor.Notes}
                };
        /// <summary>
        /// The reverse map covers only the address parts: Street, City, State, PostalCode and
        /// Country.
        /// </summary>
        private Dictionary<AddressBookFieldDescriptor, string> BaseDescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>
                {
                    { AddressBookFieldDescriptor.Street, "address" },
                    { AddressBookFieldDescriptor.City, "city" },
                    { AddressBookFieldDescriptor.State, "state" },
                    { AddressBookFieldDescriptor.PostalCode, "zipcode" },
                    { AddressBookFieldDescriptor.Country, "country" }
                };
        private List<DynamicDescriptorDefinition> BaseDynamicDescriptorDefinitions { get; } =
            new List<DynamicDescriptorDefinition>
                {
                    new DynamicDescriptorDefinition
                        {
                            // Each entry of the emails array becomes its own field whose id
                            // carries the entry's index and whose value is that entry's value.
                            AbfValueExpression = "@(value)",
                            AbfdIdExpression = "Email_@(index)",
                            BaseDescriptor = AddressBookFieldDescriptor.Email,
                            Selector = "emails[*].value"
                        }
                };

        public FreshsalesRecordType(FreshsalesAddin addin, string id, string name) :
            base(addin, id, name, true, false, null, false)
        {
            // The Base* initializers have already run when this body executes, so the shared
            // entries are appended to the collections the base class holds.
            PropertyToDescriptorMap.AddRange(BasePropertyToDescriptorMap);
            DescriptorToPropertyMap.AddRange(BaseDescriptorToPropertyMap);
            DynamicDescriptorDefinitions.AddRange(BaseDynamicDescriptorDefinitions);
        }
        public override async Task<IEnumerable<AddressBookRecord>> 
            SearchAsync(SearchParameters searchParameters)
        {
            // A search by Id ignores every other parameter.
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                // Only ids carrying this type's prefix are handled, and the text after the first
                // slash is the record id: "X/42" yields "42". An id with another prefix returns
                // nothing.
                if (searchParameters.Id.StartsWith(Id + "/"))
                {
                    var result =
                        await SearchByIdAsync(
                                searchParameters.Id.Substring(searchParameters.Id.IndexOf('/') + 1))
                            .ConfigureAwait(false);
                    // A lookup that yields null gives an empty result rather than a list holding
                    // null.
                    return result == null ? Enumerable.Empty<AddressBookRecord>() : new[] {result};
                }

                return Enumerable.Empty<AddressBookRecord>();
            }
            
            // Any non-blank Others value cannot be turned into a filter, so the search returns
            // nothing instead of silently dropping that criterion.
            if ((searchParameters.Others).SelectNonEmptyAndTrim().Any())
                return Enumerable.Empty<AddressBookRecord>();

            var rules = new List<FilterRule>();
            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                // A type with no email property returns nothing when an email is given, rather
                // than running a broader search without it.
                if (!string.IsNullOrEmpty(EmailSearchProperty))
                    rules.Add(new FilterRule
                        {
                            Attribute = EmailSearchProperty,
                            Operator = "starts_with",
                            Value = new[] {searchParameters.EmailAddress}
                        });
                else return Enumerable.Empty<AddressBookRecord>();
            }

            if ((searchParameters.Names).SelectNonEmptyAndTrim().Any())
            {
                // Names are trimmed, blank ones are dropped, and all of them go into a single
                // contains_any rule.
                rules.Add(new FilterRule
                    {
                        Attribute = NameSearchProperty,
                        Operator = "contains_any",
                        Value = searchParameters.Names.SelectNonEmptyAndTrim().ToArray()
                    });
            }

            if ((searchParameters.Places).SelectNonEmptyAndTrim().Any())
            {
                // Places are joined with spaces into one starts_with value on city, so "New" and
                // "York" become "New York".
                rules.Add(new FilterRule
                    {
                        Attribute = "city",
                        Operator = "starts_with",
                        Value = new[] {string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim())}
                    });
            }

            var tasks = new List<Task>();
            // TryAdd keeps the first copy stored under each record id, so a record that several
            // phone-property requests match appears only once.
            var searchResults = new ConcurrentDictionary<long, JObject>();
            if (searchParameters.TelephoneNumber != null)
            {
                // The number is sent in both its E.164 and dial-string forms, so either stored
                // format can match.
                var numberFormats = new[]
                    {
                        searchParameters.TelephoneNumber.E164, searchParameters.TelephoneNumber.DialString
                    };
                tasks.AddRange(PhoneSearchProperties.Select(f =>
                    {
                        // Each phone property gets its own copy of the shared rules plus one phone
                        // rule, and the combined result is the union over all properties. If
                        // PhoneSearchProperties is empty, no request is made and the result is
                        // empty.
                        var phoneRules = new List<FilterRule>(rules.ToArray())
                            {
                                new FilterRule
                                    {
                                        Attribute = f,
                                        Operator = "contains_any",
                                        Value = numberFormats
                                    }
                            };
                            
                        return DoSearchAsync(
                            new FilteredSearchBody {FilterRule = phoneRules.ToArray()},
                            searchResults);
                    }));
            }
            else
            {
                // Without a phone number, a single request is sent. It is sent even when no rules
                // were added and the filter array is empty.
                tasks.Add(DoSearchAsync(
                    new FilteredSearchBody {FilterRule = rules.ToArray()}, searchResults));
            }

            // The requests run at the same time, and a failure in any of them is rethrown here.
            await Task.WhenAll(tasks).ConfigureAwait(false);

            var records = new List<AddressBookRecord>();
            // Sorting by id gives the same order however the parallel requests finished.
            foreach (var result in
                searchResults.OrderBy(r => r.Key))
            {
                records.Add(
                    GetAddressBookRecordFromJson(result.Value));
            }

            return records;
        }

        private async Task DoSearchAsync(FilteredSearchBody search, ConcurrentDictionary<long, JObject> results)
        {
            var result =
                await ((FreshsalesAddin) Addin).Client.DoFilteredSearchAsync(ResourceType, search, Id, IncludeResources)
                    .ConfigureAwait(false);
            // Each record's "id" is read as a long and used as its dictionary key.
            foreach (JObject record in result.Records)
                results.TryAdd((long) record["id"], record);
        }

        private async Task<AddressBookRecord> SearchByIdAsync(string id)
        {
            var data =
                await ((FreshsalesAddin) Addin).Client.GetRecordAsync(Id, id, ResourceType, IncludeResources)
                    .ConfigureAwait(false);

            // The single-record response wraps the record in a property named after ResourceType.
            return GetAddressBookRecordFromJson(
                (JObject) data[ResourceType]);
        }
    }
}
