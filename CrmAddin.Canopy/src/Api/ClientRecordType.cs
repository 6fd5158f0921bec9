/*
 * Maps client records from the remote API onto address book records and answers address book
 * searches for them. Fixed JSON properties go through the two dictionaries, while emails, phones
 * and addresses, which arrive as arrays, become one field per element through the dynamic
 * definitions. A search with an id fetches that one client; otherwise separate remote searches for
 * phone, email and each name run in parallel, and every hit is fetched again in full, checked
 * against the parameters and merged by client id.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
//using static IXRIRIX.Common.Comparison;
using static IXRIRIX.Common.Extensions.AddressBookFieldDescriptorExtensions;
using static IXRIRIX.Common.Extensions.EnumerableExtensions;

namespace CrmAddin.Canopy.Api
{
    internal class ClientRecordType : CrmRecordType
    {
        internal static string SingularName => "Client";

        internal static string PluralName => SingularName + "s";

        /// <summary>
        /// Record ids take the form of this type's Id, a slash, then the remote client id;
        /// SearchAsync relies on that prefix and on the part after the slash.
        /// </summary>
        protected override string IdFormat => $"{Id}/{{0}}";

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "business_name", AddressBookFieldDescriptor.CompanyName },
            { "first_name", AddressBookFieldDescriptor.FirstName },
            { "middle_name", MiddleName },
            { "last_name", AddressBookFieldDescriptor.LastName },
            { "notes", AddressBookFieldDescriptor.Notes },
            { "client_type", AddressBookFieldDescriptor.ContactType }
        };

        /// <summary>
        /// Holds only two of the descriptors from the map above, so the name fields and the client
        /// type have no property in this direction.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            { AddressBookFieldDescriptor.CompanyName, "business_name" },
            { AddressBookFieldDescriptor.Notes, "notes" }
        };

        /// <summary>
        /// Each definition selects every element of one JSON array and builds a field per element,
        /// with the id joining a fixed prefix to the element's type so elements of different types
        /// give distinct fields. All six address definitions share the same array selector and
        /// differ only in the property read and the descriptor.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>
        {
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Email_@(path:{type})",
                AbfValueExpression = "@(path:{email})",
                Selector = "$.emails[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Email
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Phone_@(path:{type})",
                AbfValueExpression = "@(path:{number})",
                Selector = "$.phones[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Phone
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "AddressStreet_@(path:{type})",
                AbfValueExpression = "@(path:{address_1})",
                Selector = "$.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Street
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "AddressStreet2_@(path:{type})",
                AbfValueExpression = "@(path:{address_2})",
                Selector = "$.addresses[*]",
                BaseDescriptor = Street2
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "AddressPostalCode_@(path:{type})",
                AbfValueExpression = "@(path:{postal_code})",
                Selector = "$.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.PostalCode
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "AddressRegion_@(path:{type})",
                AbfValueExpression = "@(path:{region})",
                Selector = "$.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.State
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "AddressCountry_@(path:{type})",
                AbfValueExpression = "@(path:{country})",
                Selector = "$.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Country
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "AddressCity_@(path:{type})",
                AbfValueExpression = "@(path:{locality})",
                Selector = "$.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.City
            }
        };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
        {
            AddressBookFieldDescriptor.ContactName
        };

        public ClientRecordType(ICrmAddin addin)
            : base(addin, SingularName, SingularName)
        {
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var cAddin = Addin as CanopyAddin;

            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                // An id without this type's prefix belongs to another record type, so an empty
                // result comes back with no remote call.
                if (!searchParameters.Id.StartsWith(Id + "/", System.StringComparison.Ordinal))
                {
                    return Enumerable.Empty<AddressBookRecord>();
                }

                // Only the segment after the first slash is used; for prefix/abc the call fetches
                // client abc, and any further segments are ignored.
                var getResponse = await cAddin.Client.GetAsync(searchParameters.Id.Split('/')[1]).ConfigureAwait(false);

                return new[] { GetAddressBookRecordFromJson(getResponse["client"] as Newtonsoft.Json.Linq.JObject) };
            }

            var tasks = new List<Task>();
            // Keyed by remote client id, so a client found by several searches, say by email and
            // by name, is returned once.
            var results = new ConcurrentDictionary<string, AddressBookRecord>();

            // Area code and remainder are joined with no separator, e.g. 555 and 1234567 give
            // 5551234567; with neither present the result is empty and the phone search is
            // skipped.
            var phoneNumber = searchParameters.TelephoneNumber?.Area?.Code + searchParameters.TelephoneNumber?.Remainder;

            if (!string.IsNullOrWhiteSpace(phoneNumber))
            {
                tasks.Add(GetResults(searchParameters, results, phoneNumber, "phone"));
            }

            if (!string.IsNullOrWhiteSpace(searchParameters.EmailAddress))
            {
                tasks.Add(GetResults(searchParameters, results, searchParameters.EmailAddress, "email"));
            }

            // Canopy only allows for one name attribute to be queried at a time, so we'll do individual query for each.
            foreach (var name in searchParameters.Names.SelectNonEmptyAndTrim())
            {
                tasks.Add(GetResults(searchParameters, results, name, "name"));
            }

            // If any one search faults, this await rethrows and no partial results are returned.
            await Task.WhenAll(tasks).ConfigureAwait(false);

            return results.Values;
        }

        /// <summary>
        /// Runs one remote search on the given field and reads only the first page of up to
        /// ApiPageSize hits, since no cursor is passed. Each hit is fetched again by id, one after
        /// another, and that full record is what gets matched and stored.
        /// </summary>
        internal async Task GetResults(SearchParameters searchParameters, ConcurrentDictionary<string, AddressBookRecord> results, string searchQuery, string searchType)
        {
            var cAddin = Addin as CanopyAddin;
            var searchResponse = await cAddin.Client.SearchAsync(searchQuery, searchType, CanopySettings.ApiPageSize).ConfigureAwait(false);
            var clients = (searchResponse["clients"] as Newtonsoft.Json.Linq.JArray);

            foreach (var client in clients.Cast<Newtonsoft.Json.Linq.JObject>())
            {
                var recordId = (string)client["id"];
                var fullClient = await cAddin.Client.GetAsync(recordId).ConfigureAwait(false);
                var addressBookRecord = GetAddressBookRecordFromJson(fullClient["client"] as Newtonsoft.Json.Linq.JObject);

                // TryAdd with a null placeholder claims the id atomically, so when two concurrent
                // searches find the same client only the first stores it; every placeholder is
                // filled before SearchAsync reads Values after WhenAll.
                if (addressBookRecord.MatchesSearchParameters(searchParameters) &&
                    results.TryAdd(recordId, null))
                {
                    results[recordId] = addressBookRecord;
                }
            }
        }

        public override object GetFieldValue(AddressBookFieldDescriptor descriptor, string property, Newtonsoft.Json.Linq.JObject json)
        {
            // The contact type comes from the is_business flag, not from the client_type value the
            // property map pairs with it: false gives Individual, true gives Business.
            if (descriptor == AddressBookFieldDescriptor.ContactType)
            {
                return (bool)json["is_business"] == false ? "Individual" : "Business";
            }

            return base.GetFieldValue(descriptor, property, json);
        }

        /// <summary>
        /// Being static, these are set before any instance is built, so the instance maps above can
        /// use them.
        /// </summary>
        internal static AddressBookFieldDescriptor Street2 = AddressBookFieldDescriptor.Street.ButWithName("Street2");
        internal static AddressBookFieldDescriptor MiddleName = AddressBookFieldDescriptor.FirstName.ButWithName("MiddleName");
    }
}
