/*
 * Describes contact records: JSON properties from the summary endpoint map to address book field
 * descriptors, each entry of the phones and emails arrays becomes its own dynamic field, and
 * record ids are built from three JSON values. SearchAsync either fetches one contact by that
 * composite id or runs several filtered queries in parallel. Each of those queries goes through
 * the base class's GetResults, which filters, de-duplicates and appends into one shared list. The
 * id path returns the fetched record without the MatchesSearchParameters check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.LorraVio.Api
{
    internal class ContactRecordType : LorraVioRecordType
    {
        internal static string SingularName => "Contact";
        internal static string PluralName => SingularName + "s";

        public override string EntityApiEndPoint => "crm/contacts/summary";
        public override string CreateEntityApiEndPoint => EntityApiEndPoint;


        /// <summary>
        /// Must stay the exact inverse of DescriptorToPropertyMap; a pair added to only one map
        /// would map fields in only one direction.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "accountName", AddressBookFieldDescriptor.CompanyName },
            { "firstName", AddressBookFieldDescriptor.FirstName },
            { "lastName", AddressBookFieldDescriptor.LastName },
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            { AddressBookFieldDescriptor.CompanyName, "accountName" },
            { AddressBookFieldDescriptor.FirstName, "firstName" },
            { AddressBookFieldDescriptor.LastName, "lastName" },
        };

        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>()
        {
            new DynamicDescriptorDefinition
            {
                // The id expression puts the entry's phoneType after a fixed prefix, so a contact
                // with several phone types gets one distinct field per type, each valued with that
                // entry's phone.
                AbfdIdExpression = "Phone_@(path:{phoneType})",
                AbfValueExpression = "@(path:{phone})",
                Selector = "$.phones[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Phone
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Email_@(path:{emailType})",
                AbfValueExpression = "@(path:{emailAddress})",
                Selector = "$.emails[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Email
            },
        };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
        {
            AddressBookFieldDescriptor.FirstName,
            AddressBookFieldDescriptor.LastName,
        };

        public ContactRecordType(ICrmAddin addin): base(addin, "Contact", "Contact", true)
        {
        }

        public override string GetAbrIdFromJson(JObject json)
        {
            // With IdFormat this gives ids such as "Contact/42/7/9" for id 42, locationId 7 and
            // accountId 9; a missing locationId or accountId leaves its segment empty, as in
            // "Contact/42//9", since string.Format writes null arguments as nothing.
            string id = (string)json[IdProperty];
            string locationId = (string)json["locationId"];
            string accountId = (string)json["accountId"];
            if (id == null)
                return null;
            return string.Format(IdFormat, id, locationId, accountId);

        }

        async public override Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var addin = Addin as LorraVioAddin;
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                // Ids of other record types yield no result; for "Contact/42/7/9" only the second
                // segment, 42, is sent to the API, and the location and account parts are ignored.
                if (!searchParameters.Id.StartsWith(Id + "/", StringComparison.Ordinal))
                    return Enumerable.Empty<AddressBookRecord>();

                var json = await addin.Client.GetAsync(EntityApiEndPoint, searchParameters.Id.Split('/')[1]).ConfigureAwait(false);
                return new[] { GetAddressBookRecordFromJson(json) };
            }
            else {
                var tasks = new List<Task>();
                var results = new List<AddressBookRecord>();

                // Each criterion adds its own query task; all run concurrently and share results.
                // With no criteria at all, no task starts and an empty array is returned.
                if (!string.IsNullOrWhiteSpace(searchParameters.TelephoneNumber?.SearchDigits))
                {

                    var path = EntityApiEndPoint + "?Filter.Phone=" + searchParameters.TelephoneNumber?.SearchDigits;
                    tasks.Add(GetResults(searchParameters, results, path));

                }

                if (!string.IsNullOrWhiteSpace(searchParameters.EmailAddress))
                {
                    var path = EntityApiEndPoint + "?Filter.Email=" + Uri.EscapeDataString(searchParameters.EmailAddress);
                    tasks.Add(GetResults(searchParameters, results, path));

                }

                // Exactly two names are read as first and last name and queried separately, so a
                // contact matching either one is fetched and then kept or dropped by
                // MatchesSearchParameters; a null entry becomes an empty filter value.
                if (searchParameters.Names?.Length == 2)
                {
                    string path = EntityApiEndPoint + "?Filter.FirstName=" + Uri.EscapeDataString(searchParameters.Names[0] ?? string.Empty);
                    tasks.Add(GetResults(searchParameters, results, path));

                    path = EntityApiEndPoint + "?Filter.LastName=" + Uri.EscapeDataString(searchParameters.Names[1] ?? string.Empty);
                    tasks.Add(GetResults(searchParameters, results, path));
                }
                else
                {
                    // Any other count of names queries each trimmed, non-empty name as account
                    // name, first name and last name, three requests per name.
                    foreach (var name in searchParameters.Names.SelectNonEmptyAndTrim())
                    {
                        var path = EntityApiEndPoint + "?Filter.AccountName=" + Uri.EscapeDataString(name);
                        tasks.Add(GetResults(searchParameters, results, path));

                        path = EntityApiEndPoint + "?Filter.FirstName=" + Uri.EscapeDataString(name);
                        tasks.Add(GetResults(searchParameters, results, path));

                        path = EntityApiEndPoint + "?Filter.LastName=" + Uri.EscapeDataString(name);
                        tasks.Add(GetResults(searchParameters, results, path));
                    }
                }

                await Task.WhenAll(tasks).ConfigureAwait(false);
                // Order follows which queries finished first; duplicates across queries were
                // already dropped by Id in GetResults.
                return results.ToArray();
            }
        }
    }
}
