/*
 * Maps customer rows from the API into address-book records and answers searches either by record
 * ID or by location, phone and name. An ID search fetches one customer directly. Any other search
 * runs a lookup whose rows may each be enriched concurrently with full detail and phone numbers,
 * depending on two settings. Enriched records are gathered in a thread-safe collection, and a
 * lookup that fails is logged and left out of the results.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Json.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.CargasEnergy.Api
{
    class CustomerRecordType : CrmRecordType
    {

        internal static string SingularName => "Customer";

        internal static string PluralName => $"{SingularName}s";

        protected override bool IncludeDynamicFieldsInEmptyRecord => false;

        protected override string IdProperty => "CustomerID";

        /// <summary>
        /// Record IDs are this type's Id, a slash and the CustomerID; SearchAsync relies on this
        /// prefix to recognise and split its own IDs.
        /// </summary>
        protected override string IdFormat => Id + "/{0}";

        /// <summary>
        /// Both Address and BillingAddress1 map to Street, and BillingState fills the County
        /// descriptor.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>()
            {
                ["CustomerName"] = AddressBookFieldDescriptor.ContactName,
                ["Address"] = AddressBookFieldDescriptor.Street,
                ["TelephoneNumber"] = AddressBookFieldDescriptor.Phone,
                ["FirstName"] = AddressBookFieldDescriptor.FirstName,
                ["LastName"] = AddressBookFieldDescriptor.LastName,
                ["BillingAddress1"] = AddressBookFieldDescriptor.Street,
                ["BillingAddress2"] = Street2Descriptor,
                ["BillingCity"] = AddressBookFieldDescriptor.City,
                ["BillingState"] = AddressBookFieldDescriptor.County,
                ["BillingZipCode"] = AddressBookFieldDescriptor.PostalCode,
                ["EmailAddress"] = AddressBookFieldDescriptor.Email,
                ["CustomerType"] = AddressBookFieldDescriptor.ContactType
            };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>()
            {
                [AddressBookFieldDescriptor.Phone] = "PhoneNumber",
                [AddressBookFieldDescriptor.FirstName] = "FirstName",
                [AddressBookFieldDescriptor.LastName] = "LastName",
                [AddressBookFieldDescriptor.Email] = "Email"
            };

        /// <summary>
        /// Turns each entry of the PhoneNumbers array into its own phone field; for example,
        /// PhoneType "Cell" with PhoneNumber "5551234" becomes field "Phone_Cell" with that number.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } =
            new List<DynamicDescriptorDefinition>()
            {
                new DynamicDescriptorDefinition(){
                    AbfdIdExpression = "Phone_@(path:{PhoneType})",
                    AbfValueExpression = "@(path:{PhoneNumber})",
                    Selector = "$.PhoneNumbers[*]",
                    BaseDescriptor = AddressBookFieldDescriptor.Phone
                }
            };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
            new[] { AddressBookFieldDescriptor.FirstName, AddressBookFieldDescriptor.LastName };

        /// <summary>
        /// A copy of the Street descriptor under a different name, so the second billing address
        /// line is kept apart from the first.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Street2Descriptor = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 2");

        public CustomerRecordType(ICrmAddin addin) : base(addin, "Customer", "Customer")
        {

        }


        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var cargasAddin = Addin as CargasEnergyAddin;

            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                // An ID with another prefix belongs to another record type, so no results are
                // returned instead of an API call being made.
                if (!searchParameters.Id.StartsWith(Id + "/", StringComparison.Ordinal))
                {
                    return Enumerable.Empty<AddressBookRecord>();
                }
                else
                {
                    // The segment after the first slash is the customer ID; for example,
                    // "Customer/123" yields "123".
                    var id = searchParameters.Id.Split('/')[1];

                    var json = await cargasAddin.Client.GetCustomerAsync(id).ConfigureAwait(false);

                    if (cargasAddin.Settings.LookupCustomerPhones)
                    {
                        var phones = await cargasAddin.Client.GetCustomerPhoneNumbers(id).ConfigureAwait(false);
                        // The phone list feeds the dynamic phone fields, and TelephoneNumber is
                        // blanked so that its number does not also appear as a separate field.
                        json["PhoneNumbers"] = phones;
                        json["TelephoneNumber"] = "";
                    }
                    return new[] { GetAddressBookRecordFromJson(json) };
                }
            }

            // The lookup payload has no email field, so an email search is rejected with a message
            // for the user.
            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                throw new UserFriendlyException("Searching by email address is not supported.");
            }

            // Places and names are trimmed, stripped of empty entries and each joined with spaces;
            // Telephone stays null when no number was given.
            var payload = new
            {
                Location = string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim()),
                Telephone = searchParameters.TelephoneNumber?.SearchDigits,
                Name = string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim()),
            };
            var jArray = await cargasAddin.Client.ListAsync("CustomerLookup", JObject.FromObject(payload))
                .ConfigureAwait(false);

            // A thread-safe collection is used because the detail lookups started below add to it
            // concurrently.
            using (var results = new BlockingCollection<AddressBookRecord>())
            {
                var tasks = new List<Task>();

                foreach (var json in jArray.Cast<JObject>())
                {
                    // With either setting on, every row starts its own lookup task, and all of
                    // them run in parallel.
                    if (cargasAddin.Settings.LookupCustomerDetail || cargasAddin.Settings.LookupCustomerPhones)
                    {
                        tasks.Add(LookupCustomerDetail(results, json));
                    }
                    else
                    {
                        var abr = GetAddressBookRecordFromJson(json);
                        results.Add(abr);
                    }

                }

                await Task.WhenAll(tasks).ConfigureAwait(false);

                // The array is copied before the collection is disposed. Its order follows
                // completion, not the lookup order.
                return results.ToArray();
            }
        }

        /// <summary>
        /// Fetches detail and/or phones for one lookup row and adds the resulting record. Any
        /// exception is logged and swallowed, so one failing customer is dropped rather than
        /// failing the whole search.
        /// </summary>
        private async Task LookupCustomerDetail(BlockingCollection<AddressBookRecord> results, JObject json)
        {
            var cargasAddin = Addin as CargasEnergyAddin;
            try
            {
                var id = (string)json["CustomerID"];
                var customerData = json;
                // When the detail setting is off, the lookup row itself is enriched.
                if (cargasAddin.Settings.LookupCustomerDetail)
                {
                    customerData = await cargasAddin.Client.GetCustomerAsync(id).ConfigureAwait(false);
                }
                if (cargasAddin.Settings.LookupCustomerPhones)
                {
                    var jArray = await cargasAddin.Client.GetCustomerPhoneNumbers(id).ConfigureAwait(false);
                    customerData["PhoneNumbers"] = jArray;
                    customerData["TelephoneNumber"] = "";
                }
                else
                {
                    // This branch is reached only when the detail setting is on. It carries the
                    // lookup row's telephone number over onto the detail record.
                    customerData["TelephoneNumber"] = json["TelephoneNumber"];
                }

                var abr = GetAddressBookRecordFromJson(customerData);



                results.Add(abr);

            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }
    }
}
