/*
 * Adapts the CRM's Client records to the shared address book model. Field names differ by
 * direction: one map is used when reading JSON and another when writing it. Before a write,
 * required fields, the email's shape and the first name are checked. The contact type travels to
 * the API as an index into a fixed name list and is turned back into a name when read. Searches
 * fetch pages from the API, filter the results locally and then apply the caller's offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.PropertyCrm.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.PropertyCrm.Api
{
    internal class PropertyCrmClientRecordType : CrmRecordType
    {
        internal static string SingularName => "Client";
        internal static string PluralName => SingularName + "s";

        private readonly PropertyCrmApiClient _api;

        /// <summary>
        /// An entry's position in this array is the type code sent to and read back from the API as
        /// a string, so reordering or inserting names changes what existing codes mean.
        /// </summary>
        private static readonly string[] ClientTypeNames =
        {
            "Purchaser",
            "Developer",
            "Letting Landlord",
            "Investment Buyer",
            "Other Client Type",
            "Renter/Tenant",
            "Vendor",
            "Valuation Client",
            "Acquisition",
            "Rent Review",
            "Possible Seller",
            "Lender",
            "Past Vendor",
            "Past Purchaser",
            "Consultancy"
        };

        public PropertyCrmClientRecordType(PropertyCrmAddin addin) : base(addin, "Contact", "Contact", true, false)
        {
            _api = addin.Client;
        }

        public override bool SupportsShowRecordInEditMode { get; } = true;

        /// <summary>
        /// Reading uses these JSON names, while writing uses the different names in the map below,
        /// so a field added to one map is not automatically added to the other.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>
            {
                {"Name", AddressBookFieldDescriptor.ContactName},
                {"HEmail", AddressBookFieldDescriptor.Email},
                {"Mobile", AddressBookFieldDescriptor.Phone},
                {"Clientttypes", AddressBookFieldDescriptor.ContactType}
            };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>
            {
                { AddressBookFieldDescriptor.FirstName, "Forename" },
                { AddressBookFieldDescriptor.LastName, "Surname" },
                { AddressBookFieldDescriptor.Email, "EmailAddress" },
                { AddressBookFieldDescriptor.Phone, "E164PhoneNumber" },
                {
                    AddressBookFieldDescriptor.ContactType, "ContactTypes"
                }
            };

        protected override string IdProperty => "ClientID";

        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>();

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
        {
            AddressBookFieldDescriptor.Email,
            AddressBookFieldDescriptor.FirstName,
            AddressBookFieldDescriptor.LastName,
            AddressBookFieldDescriptor.Phone
        };

        public override void EnsureRequiredFieldsAreSet(AddressBookRecord abr)
        {
            base.EnsureRequiredFieldsAreSet(abr);

            // These checks run after the base check, using the first '@' and the last '.'.
            var at = abr.Email.IndexOf('@');
            var dot = abr.Email.LastIndexOf('.');

            if (at < 1 || (dot - at) < 2 || dot == abr.Email.Length - 1)
            {
                throw new UserFriendlyException("Email address does not look valid.");
            }

            if (string.IsNullOrWhiteSpace(abr.FirstName))
            {
                throw new UserFriendlyException("First name is required.");
            }
        }

        public override bool SupportsCreatePhoneActivity => false;

        public override bool SupportsCreatePhoneActivityAndShow => false;

        public override JObject GetJsonFromAddressBookRecord(AddressBookRecord abr)
        {
            var json = base.GetJsonFromAddressBookRecord(abr);
            // The base output's ContactTypes value is replaced with a one-element array holding
            // the index as a string.
            json.Remove("ContactTypes");

            // If no name matches, including when ContactType is null, the loop leaves idx equal to
            // the array length.
            var idx = 0;
            for (; idx < ClientTypeNames.Length; idx++)
            {
                if (ClientTypeNames[idx].Equals(abr.ContactType, StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }
            }

            // "vendor" matches case-insensitively at index 6 and is sent as ["6"]. An unmatched
            // type falls back to "0", which is Purchaser.
            json.Add("ContactTypes", new JArray(ClientTypeNames.Length > idx ? idx.ToString() : "0"));

            return json;
        }

        public override object GetFieldValue(
            AddressBookFieldDescriptor descriptor,
            string property,
            JObject json
        ) {
            var baseValue = base.GetFieldValue(descriptor, property, json);
            // This reverses the write mapping, so "6" becomes "Vendor". Non-string values,
            // non-numeric strings and indexes past the end are returned unchanged.
            if (
                descriptor == AddressBookFieldDescriptor.ContactType &&
                    baseValue is string i &&
                    int.TryParse(i, out var idx) &&
                    ClientTypeNames.Length > idx
            )
            {
                return ClientTypeNames[idx];
            }

            return baseValue;
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(
            IXRIRIX.Common.Core.SearchParameters searchParameters
        )
        {
            // The server offset starts at 0 and the limit covers Offset+Count, because local
            // filtering means the server's own paging cannot line up with the caller's offset.
            var search = new SearchObject
            {
                E164PhoneNumber = searchParameters.TelephoneNumber?.E164,
                EmailAddress = searchParameters.EmailAddress,
                Limit = searchParameters.Count + searchParameters.Offset,
                Offset = 0,
                Names = searchParameters.Names
            };

            var records = new List<AddressBookRecord>();

            // For example, with Offset 10 and Count 5, pages of up to 15 are fetched until 15
            // matching records are collected. If Offset+Count is 0, nothing is fetched.
            while (records.Count < searchParameters.Offset + searchParameters.Count)
            {
                var results = await _api.SearchAsync(search).ConfigureAwait(false);
                records.AddRange(
                    results.Select(json => GetAddressBookRecordFromJson(json))
                        .Where(abr => abr.MatchesSearchParameters(searchParameters))
                );

                // A page shorter than the limit means the server has no more results.
                if (results.Length < search.Limit)
                {
                    break;
                }

                search.Offset += search.Limit;
            }

            // The offset is applied here, after filtering, so it counts matching records only.
            return records.Skip(searchParameters.Offset).Take(searchParameters.Count);
        }
    }
}
