/*
 * Searches the Bravero client for contacts and turns each JSON hit into an address-book record.
 * SearchAsync fans one set of search parameters out into several concurrent client calls: one
 * telephone lookup through GetPhoneResults, and free-text lookups through GetResults for each
 * name, for all names joined, and for the email address. Every task appends to one shared results
 * list under a lock. SearchAsync returns the list's contents once all tasks finish, so result
 * order follows completion order.
 */
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using System.Collections.Generic;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace CrmAddin.Bravero.Api
{
    class ContactRecordType : CrmRecordType
    {
        internal static string SingularName => "Contact";
        internal static string PluralName => SingularName + "s";

        /// <summary>
        /// Copies of the Phone descriptor under new display names, so the Mobile and CompanyPhone
        /// properties land in fields separate from the main phone.
        /// </summary>
        internal static AddressBookFieldDescriptor MobilePhone = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile Phone");
        internal static AddressBookFieldDescriptor CompanyPhone = AddressBookFieldDescriptor.Phone.CloneWithNewName("Company Phone");

        public ContactRecordType(ICrmAddin addin)
            : base(addin, SingularName, SingularName, true, false, null, false)
        {
        }

        protected override string IdProperty => "url";

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            {"Name", AddressBookFieldDescriptor.ContactName},
            {"Company", AddressBookFieldDescriptor.CompanyName},
            {"Phone", AddressBookFieldDescriptor.Phone},
            {"Mobile", MobilePhone},
            {"CompanyPhone", CompanyPhone},
            {"Email", AddressBookFieldDescriptor.Email}
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
        {
            {AddressBookFieldDescriptor.CompanyName, "Company" },
            {AddressBookFieldDescriptor.ContactName, "Name"}
        };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new AddressBookFieldDescriptor[]
        {
            AddressBookFieldDescriptor.ContactName
        };

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var tasks = new List<Task>();
            List<AddressBookRecord> results = new List<AddressBookRecord>();

            // A known id skips every remote lookup and returns a record that carries only that id.
            if(!string.IsNullOrEmpty(searchParameters.Id))
                return new[] { new AddressBookRecord(this, searchParameters.Id) };

            if (searchParameters.TelephoneNumber != null && !string.IsNullOrEmpty(searchParameters.TelephoneNumber.DialString))
            {
                tasks.Add(GetPhoneResults(searchParameters, results, searchParameters.TelephoneNumber.DialString));
            }

            // Each trimmed, non-empty name gets its own query. For names A and B this loop issues
            // queries A and B, and the block below adds a query for A B.
            foreach (string name in searchParameters.Names.SelectNonEmptyAndTrim())
            {
                tasks.Add(GetResults(searchParameters, results, name));
            }

            if (searchParameters.Names.SelectNonEmptyAndTrim().Any())
            {
                // The joined query uses the raw Names, so untrimmed or empty entries are joined as
                // they are.
                tasks.Add(GetResults(searchParameters, results, string.Join(" ", searchParameters.Names)));
            }
            
            if (!string.IsNullOrWhiteSpace(searchParameters.EmailAddress))
            {
                tasks.Add(GetResults(searchParameters, results, searchParameters.EmailAddress));
            }
            // The shared results list is read only after every task has finished.
            await Task.WhenAll(tasks).ConfigureAwait(false);

            return results.ToArray();
        }

        /// <summary>
        /// Searches by the dial string rather than the query argument. Each hit is added without
        /// the MatchesSearchParameters or duplicate-id checks that GetResults applies, and gains an
        /// extra Phone field holding searchParameters.Query.
        /// </summary>
        internal async Task GetPhoneResults(SearchParameters searchParameters, List<AddressBookRecord> results, string query)
        {
            var response = (Addin as BraveroAddin).Client.SearchByTelAsync(searchParameters.TelephoneNumber.DialString).ConfigureAwait(false);

            foreach (JObject person in await response)
            {
                AddressBookRecord record = GetAddressBookRecordFromJson(person);
                var newFields = record.Fields.ToList();
                newFields.Add(new AddressBookField(AddressBookFieldDescriptor.Phone, searchParameters.Query));
                record = new AddressBookRecord(this, record.Id, newFields.ToArray());

                // The lock is needed because the name and email tasks add to the same list at the
                // same time.
                lock (results)
                    results.Add(record);
            }
        }
        internal async Task GetResults(SearchParameters searchParameters, List<AddressBookRecord> results, string query)
        {
            var response = (Addin as BraveroAddin).Client.SearchByTextAsync(query).ConfigureAwait(false);

            foreach (JObject person in await response)
            {
                AddressBookRecord record = GetAddressBookRecordFromJson(person);
                // Holding the lock across both the id check and the add keeps two tasks from
                // inserting the same id.
                lock (results)
                if (record.MatchesSearchParameters(searchParameters) && results.FirstOrDefault(x => x.Id == record.Id) == null)
                {
                    results.Add(record);
                }
            }
        }
    }
}
