/*
 * Maps contact JSON from the API client onto address book records for the CRM host. A search
 * either fetches one contact by a known id, or runs a phone search and then fetches each hit in
 * full, one request after another. Each hit becomes a record through the base class, which uses
 * the property maps, the phone-number definition and the required name. Record ids take the form
 * type/id, where type is the enum name decoded from the numeric ContactType. That same string is
 * what the client's GetAsync puts in the request path.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Convenience;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Codas.Api
{
    internal class ContactRecordType : CrmRecordType
    {
        /// <summary>
        /// Member order matters: the API sends ContactType as a number, and the cast reads 0 as
        /// Customer, 1 as Prospect and 2 as Lead.
        /// </summary>
        internal enum ContactTypes
        {
            Customer,
            Prospect,
            Lead
        }
        internal static string SingularName => "Contact";
        internal static string PluralName => SingularName + "s";


        /// <summary>
        /// These are clones of Street under their own names, so AddressLine2 to AddressLine4 each
        /// keep a separate field instead of colliding with AddressLine1.
        /// </summary>
        internal static AddressBookFieldDescriptor Street2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Address 2");
        internal static AddressBookFieldDescriptor Street3 = AddressBookFieldDescriptor.Street.CloneWithNewName("Address 3");
        internal static AddressBookFieldDescriptor Street4 = AddressBookFieldDescriptor.Street.CloneWithNewName("Address 4");
        private readonly CodasAddin _addin;

        public ContactRecordType(CodasAddin addin)
            : base(addin, SingularName, SingularName)
        {
            _addin = addin;
        }

        protected override string IdProperty => "Id";

        protected override string IdFormat => "{0}/{1}";

        /// <summary>
        /// string.Format writes an enum by its name, so Id "123" with ContactType 1 gives
        /// "Prospect/123". The method returns null when the JSON has no Id.
        /// </summary>
        public override string GetAbrIdFromJson(JObject json)
        {
            string contactId = (string)json[IdProperty];
            ContactTypes contactType = (ContactTypes)(int)json["ContactType"];

            if (contactId == null)
            {
                return null;
            }

            return string.Format(IdFormat, contactType, contactId);
        }

        protected override AddressBookField GetAddressBookField(AddressBookFieldDescriptor descriptor, object value)
        {
            // ContactType may arrive as text. A string such as "2" is parsed and cast, so the
            // field holds Lead rather than the digits.
            if (descriptor == AddressBookFieldDescriptor.ContactType && value is string s)
                value = (ContactTypes)System.Convert.ToInt16(s);

            return base.GetAddressBookField(descriptor, value);
        }

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
            {"FullName", AddressBookFieldDescriptor.ContactName},
            {"ContactType", AddressBookFieldDescriptor.ContactType},
            { "AddressLine1", AddressBookFieldDescriptor.Street },
            { "AddressLine2", Street2 },
            { "AddressLine3", Street3 },
            { "AddressLine4", Street4 },
            { "PostCode", AddressBookFieldDescriptor.PostalCode},
            {"Country", AddressBookFieldDescriptor.Country},
            {"Depot", AddressBookFieldDescriptor.Department}
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>();

        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>
            {
                new DynamicDescriptorDefinition
                {
                    // Each entry of the PhoneNumbers array becomes its own Phone field, with a
                    // field id built from the entry's index and its value taken from the entry
                    // itself.
                    AbfdIdExpression = "Phone_@(index)",
                    AbfValueExpression = "@(value)",
                    Selector = "$.PhoneNumbers[*]",
                    BaseDescriptor = AddressBookFieldDescriptor.Phone
                }
        };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
        {
            AddressBookFieldDescriptor.ContactName
        };

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            // A known id skips the phone search and yields exactly one record. The id must already
            // be in type/id form, because it goes straight into the request path.
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                JObject record = await _addin.Client.GetAsync(searchParameters.Id).ConfigureAwait(false);
                var abr = GetAddressBookRecordFromJson(record);
                return new[] { abr };
            }

            var results = new List<AddressBookRecord>();

            JArray searchResults = await _addin.Client.SearchAsync(
                searchParameters.TelephoneNumber.SearchDigits).ConfigureAwait(false);

            // Search hits are only used to rebuild each hit's type/id before fetching the full
            // contact. N hits therefore cost N+1 requests, made one at a time, and the results
            // keep the order of the search response.
            foreach (JObject x in searchResults.Cast<JObject>())
            {
                JObject record = await _addin.Client.GetAsync(GetAbrIdFromJson(x)).ConfigureAwait(false);
                var abr = GetAddressBookRecordFromJson(record);
                results.Add(abr);
            }

            return results;
        }
    }
}
