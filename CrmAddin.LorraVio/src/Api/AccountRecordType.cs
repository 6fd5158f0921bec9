/*
 * Defines how CRM accounts map to address book records. Two fixed maps link accountName and
 * website to company name and website fields. Rule-driven definitions add phone, fax, email and
 * address fields for each entry under locations.addresses. Record ids are built from the account
 * id and its first location id. Search either fetches one account by the id segment of a record
 * id, or runs one concurrent filtered query per name; the base GetResults merges those into one
 * shared list.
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
    /// <summary>
    /// Accounts are read from the summary endpoint, but records are created through the plain
    /// accounts endpoint.
    /// </summary>
    internal class AccountRecordType : LorraVioRecordType
    {
        internal static string SingularName => "Account";
        internal static string PluralName => SingularName + "s";


        /// <summary>
        /// Used for reads: the single-record lookup in SearchAsync and the account-name filter
        /// queries both start from this path.
        /// </summary>
        public override string EntityApiEndPoint => "crm/accounts/summary";

        public override string CreateEntityApiEndPoint => "crm/accounts";

        /// <summary>
        /// Static JSON property to field mapping; DescriptorToPropertyMap mirrors it entry for
        /// entry, so a new fixed field needs an entry in both maps.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "accountName", AddressBookFieldDescriptor.CompanyName },
            { "website", AddressBookFieldDescriptor.Website },
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            { AddressBookFieldDescriptor.CompanyName, "accountName" },
            { AddressBookFieldDescriptor.Website, "website" },
        };

        /// <summary>
        /// Every entry under locations.addresses yields one field per address type, named by that
        /// type, such as Phone_ followed by the addressType value; two addresses give two phone
        /// fields.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>
        {
            new DynamicDescriptorDefinition
            {
                // For an address with addressType "Billing" and phone "555", this yields a field
                // with id Phone_Billing and value "555"; all nine definitions use the same
                // selector, so one address can give up to nine fields.
                AbfdIdExpression = "Phone_@(path:{addressType})",
                AbfValueExpression = "@(path:{phone})",
                Selector = "$.locations.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Phone
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Fax_@(path:{addressType})",
                AbfValueExpression = "@(path:{fax})",
                Selector = "$.locations.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Fax
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Email_@(path:{addressType})",
                AbfValueExpression = "@(path:{emailAddress})",
                Selector = "$.locations.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Email
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Street_@(path:{addressType})",
                AbfValueExpression = "@(path:{address1})",
                Selector = "$.locations.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Street
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Street2_@(path:{addressType})",
                AbfValueExpression = "@(path:{address2})",
                Selector = "$.locations.addresses[*]",
                BaseDescriptor = Street2
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "City_@(path:{addressType})",
                AbfValueExpression = "@(path:{city})",
                Selector = "$.locations.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.City
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "State_@(path:{addressType})",
                AbfValueExpression = "@(path:{state})",
                Selector = "$.locations.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.State
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "PostalCode_@(path:{addressType})",
                AbfValueExpression = "@(path:{zipCode})",
                Selector = "$.locations.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.PostalCode
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Country_@(path:{addressType})",
                AbfValueExpression = "@(path:{country})",
                Selector = "$.locations.addresses[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Country
            },
        };

        /// <summary>
        /// Second street line, built from the Street descriptor with its own name so it does not
        /// collide with the first line.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Street2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 2");

        /// <summary>
        /// Company name is the only required field, and it is fed from accountName.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
        {
            AddressBookFieldDescriptor.CompanyName,
        };
        /// <summary>
        /// Passing "Account" as the id makes IdFormat "Account/{0}/{1}/{2}", and true allows
        /// records of this type to be created.
        /// </summary>
        public AccountRecordType(ICrmAddin addin): base(addin, "Account", "Account", true)
        {
        }

        /// <summary>
        /// Only the first location's id goes into the record id; the third slot stays empty for
        /// accounts.
        /// </summary>
        public override string GetAbrIdFromJson(JObject json)
        {
            string id = (string)json[IdProperty];
            // The null-conditional chain gives null when locations is missing or empty; the id
            // then has an empty location segment, as in "Account/42//".
            string locationId = (string)json["locations"]?.FirstOrDefault()?["id"];
            // An account without an id gives no record id at all, even if it has a location.
            if (id == null)
                return null;
            // With id "42" and first location "7", this returns "Account/42/7/", because
            // string.Format writes the null third argument as an empty string.
            return string.Format(IdFormat, id, locationId, null);

        }

        /// <summary>
        /// A lookup by id uses only the segment after the record type id; ids from another type
        /// give an empty result without a request.
        /// </summary>
        async public override Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var addin = Addin as LorraVioAddin;
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                // Ordinal comparison with the trailing slash means "Account/42/7/" matches, but an
                // id whose type only starts with "Account" does not.
                if (!searchParameters.Id.StartsWith(Id + "/", StringComparison.Ordinal))
                    return Enumerable.Empty<AddressBookRecord>();

                // For "Account/42/7/", Split gives "42" at index 1; the location segment plays no
                // part in the lookup.
                var json = await addin.Client.GetAsync(EntityApiEndPoint, searchParameters.Id.Split('/')[1]).ConfigureAwait(false);
                // Unlike the name search, this result is not checked against
                // MatchesSearchParameters.
                return new[] { GetAddressBookRecordFromJson(json) };
            }
            else
            {
                var tasks = new List<Task>();
                // Shared by all concurrent GetResults calls, which lock it when adding and skip
                // ids already present.
                var results = new List<AddressBookRecord>();
                foreach (var name in searchParameters.Names.SelectNonEmptyAndTrim())
                {
                    // Each trimmed name is a separate account-name query, all run at the same
                    // time.
                    var path = EntityApiEndPoint + "?Filter.AccountName=" + Uri.EscapeDataString(name);
                    // A name such as "A&B" is escaped to A%26B, so it cannot split the query
                    // string into extra parameters.
                    tasks.Add(GetResults(searchParameters, results, path));
                }

                // With no usable names the task list is empty and this completes at once, giving
                // an empty array; if any query throws, the exception surfaces here and no results
                // are returned.
                await Task.WhenAll(tasks).ConfigureAwait(false);
                // Reading the list without the lock is fine here because every writer has
                // finished.
                return results.ToArray();
            }

        }
    }
}
