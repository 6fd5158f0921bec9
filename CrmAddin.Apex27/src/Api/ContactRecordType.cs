/*
 * Contact record type that maps Apex27 contact JSON properties to address-book fields in both
 * directions and runs live searches. A search with an Id fetches that one contact. Searches by
 * name, place or other criteria log a warning and return nothing. Otherwise it pages through the
 * contact search endpoint by email and E.164 phone number.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Apex27.Api
{
    internal class ContactRecordType : Apex27RecordType
    {
        internal static string SingularName => "Contact";
        internal static string PluralName => $"{SingularName}s";
        public override string EntityApiEndPoint => PluralName.ToLower();
        public override bool SupportsDeltaCaching => true;
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            ["title"] = AddressBookFieldDescriptor.Title,
            ["firstName"] = AddressBookFieldDescriptor.FirstName,
            ["lastName"] = AddressBookFieldDescriptor.LastName,
            ["companyName"] = AddressBookFieldDescriptor.CompanyName,
            ["mobile"] = Mobile,
            ["phone"] = AddressBookFieldDescriptor.Phone,
            ["workPhone"] = WorkPhone,
            ["fax"] = AddressBookFieldDescriptor.Fax,
            ["address1"] = AddressBookFieldDescriptor.Street,
            ["address2"] = Street2,
            ["address3"] = Street3,
            ["address4"] = Street4,
            ["city"] = AddressBookFieldDescriptor.City,
            ["county"] = AddressBookFieldDescriptor.State,
            ["postalCode"] = AddressBookFieldDescriptor.PostalCode,
            ["country"] = AddressBookFieldDescriptor.Country,
            ["email"] = AddressBookFieldDescriptor.Email,
        };

        /// <summary>
        /// Mirrors the forward map entry for entry; a new field must be added to both.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            [AddressBookFieldDescriptor.Title] = "title",
            [AddressBookFieldDescriptor.FirstName] = "firstName",
            [AddressBookFieldDescriptor.LastName] = "lastName",
            [AddressBookFieldDescriptor.CompanyName] = "companyName",
            [Mobile] = "mobile",
            [AddressBookFieldDescriptor.Phone] = "phone",
            [WorkPhone] = "workPhone",
            [AddressBookFieldDescriptor.Fax] = "fax",
            [AddressBookFieldDescriptor.Street] = "address1",
            [Street2] = "address2",
            [Street3] = "address3",
            [Street4] = "address4",
            [AddressBookFieldDescriptor.City] = "city",
            [AddressBookFieldDescriptor.State] = "county",
            [AddressBookFieldDescriptor.PostalCode] = "postalCode",
            [AddressBookFieldDescriptor.Country] = "country",
            [AddressBookFieldDescriptor.Email] = "email",
        };
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>();

        /// <summary>
        /// A contact needs both a first and a last name.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[] { AddressBookFieldDescriptor.FirstName, AddressBookFieldDescriptor.LastName };

        private readonly Apex27ApiClient _client;

        public ContactRecordType(Apex27Addin addin) : base(addin, "Contact", "Contact", true)
        {
            // Taken from the add-in at construction, so addin.Client must already exist when this
            // type is built.
            _client = addin.Client;
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            // An Id takes precedence, and every other criterion is ignored when one is given.
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                try
                {
                    // An Id such as "Contact/123" yields "123". An Id with no '/' throws
                    // IndexOutOfRangeException.
                    var record = await _client.GetContactAsync(searchParameters.Id.Split('/')[1]).ConfigureAwait(false);
                    return new[] { GetAddressBookRecordFromJson(record) };
                }
                catch (Apex27ApiException rex) when (rex.InnerException is HttpResponseException hrx && hrx.StatusCode == HttpStatusCode.NotFound)
                {
                    // A 404 means the contact no longer exists and yields an empty result, while
                    // any other API error propagates.
                    return Enumerable.Empty<AddressBookRecord>();
                }
            }

            // Any name, place or other criterion returns nothing, even when an email or phone
            // number is also given.
            if (searchParameters.Names?.Any() == true)
            {
                Logger.Warning($"Apex27 addin does not support searching by '{nameof(searchParameters.Names)}' in live mode. Returning no results.");
                return Enumerable.Empty<AddressBookRecord>();
            }

            if (searchParameters.Places?.Any() == true)
            {
                Logger.Warning($"Apex27 addin does not support searching by '{nameof(searchParameters.Places)}' in live mode. Returning no results.");
                return Enumerable.Empty<AddressBookRecord>();
            }

            if (searchParameters.Others?.Any() == true)
            {
                Logger.Warning($"Apex27 addin does not support searching by '{nameof(searchParameters.Others)}' in live mode. Returning no results.");
                return Enumerable.Empty<AddressBookRecord>();
            }

            // Used here only as a collection to fill, and disposed once copied to the array.
            using (var results = new BlockingCollection<AddressBookRecord>())
            {
                var pageNum = 1;
                JArray records;
                // Requests continue while a page comes back full. Pages of 25 then 3 take two
                // requests; exactly 25 takes a third, empty one.
                do
                {
                    // Both criteria are sent together, and a null one is left out of the query.
                    records = await _client.SearchContactsAsync(searchParameters.EmailAddress, searchParameters.TelephoneNumber?.E164, pageNum).ConfigureAwait(false);
                    foreach (var obj in records.Cast<JObject>())
                    {
                        var item = GetAddressBookRecordFromJson(obj);
                        results.Add(item);
                    }
                    pageNum++;
                }
                while (records.Count >= Apex27Settings.CursorPageSize);
                return results.ToArray();
            }
        }
    }
}
