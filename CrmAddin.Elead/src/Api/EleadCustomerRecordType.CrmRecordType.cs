/*
 * Converts Elead customer JSON to and from address book records, and searches customers through
 * the add-in's API client. Static maps link the first and last name properties to descriptors.
 * Dynamic definitions turn each entry of the emails and phones arrays into its own indexed field.
 * JSON built by the base class has its dotted phone and email paths rewrapped as one-element
 * arrays. Search fetches by id directly, returns nothing for place or word terms, and otherwise
 * pages through results until offset plus count matches are gathered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Elead.Api
{
    internal class EleadCustomerRecordType : CrmRecordType
    {
        internal static string SingularName => "Customer";

        internal static string PluralName => $"{SingularName}s";

        private readonly EleadApiClient _client;

        public override bool SupportsShowRecord => false;

        protected override bool IncludeDynamicFieldsInEmptyRecord => false;

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "firstName", AddressBookFieldDescriptor.FirstName },
            { "lastName", AddressBookFieldDescriptor.LastName }
        };

        /// <summary>
        /// Phone and email point at dotted paths inside the arrays; GetJsonFromAddressBookRecord
        /// looks up these same paths to rewrap them.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            { AddressBookFieldDescriptor.FirstName, "firstName" },
            { AddressBookFieldDescriptor.LastName, "lastName" },
            { AddressBookFieldDescriptor.Phone, "phones.number" },
            { AddressBookFieldDescriptor.Email, "emails.address" }
        };

        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>
        {
            new DynamicDescriptorDefinition
            {
                // Each element matched by Selector gets an id built from its index and its
                // emailType or phoneType, and takes its value from address or number.
                AbfdIdExpression = "Email_@(index)_(@(path:{emailType}))",
                AbfValueExpression = "@(path:{address})",
                BaseDescriptor = AddressBookFieldDescriptor.Email,
                Selector = "emails[*]"
            },
            new DynamicDescriptorDefinition
            {
                AbfdIdExpression = "Phone_@(index)_(@(path:{phoneType}))",
                AbfValueExpression = "@(path:{number})",
                BaseDescriptor = AddressBookFieldDescriptor.Phone,
                Selector = "phones[*]"
            }
        };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = { AddressBookFieldDescriptor.FirstName, AddressBookFieldDescriptor.LastName };

        public EleadCustomerRecordType(EleadAddin addin) : base(addin, SingularName, SingularName, true, false)
        {
            _client = addin.Client;
        }

        /// <summary>
        /// Beyond the names, a record is only accepted if its phone or its email is not blank.
        /// </summary>
        public override void EnsureRequiredFieldsAreSet(AddressBookRecord abr)
        {
            // Base handles first/last names.
            base.EnsureRequiredFieldsAreSet(abr);

            if (string.IsNullOrWhiteSpace(abr.GetValue<string>(AddressBookFieldDescriptor.Phone))
                && string.IsNullOrWhiteSpace(abr.Email))
            {
                throw new ArgumentException($"Either {AddressBookFieldDescriptor.Phone.Name} or {AddressBookFieldDescriptor.Email.Name} requires a value.");
            }
        }

        public override JObject GetJsonFromAddressBookRecord(AddressBookRecord abr)
        {
            var jObject = base.GetJsonFromAddressBookRecord(abr);

            // Wrap phone and email into arrays.
            var phone = jObject.SelectToken("phones.number");
            // The object under phones is replaced by an array holding one object with only the
            // number, so any other properties under phones are dropped.
            if (phone != null)
            {
                jObject.Remove("phones");
                jObject.Add("phones", new JArray(new JObject(
                    new JProperty("number", phone))));
            }
            var email = jObject.SelectToken("emails.address");
            if (email != null)
            {
                jObject.Remove("emails");
                jObject.Add("emails", new JArray(new JObject(
                    new JProperty("address", email))));
            }

            return jObject;
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(IXRIRIX.Common.Core.SearchParameters searchParameters)
        {
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                // An id lookup skips matching, offset and count, and returns exactly one record.
                var jObject = await _client.GetCustomerAsync(searchParameters.Id).ConfigureAwait(false);
                var abr = GetAddressBookRecordFromJson(jObject);
                return new[] { abr };
            }

            // Place and free-word terms cannot be passed to the client, so they return no results
            // instead of a broader search.
            if (searchParameters.Places.SelectNonEmptyAndTrim().Any())
            {
                Logger.Warning("Cannot search by place.");
                return Enumerable.Empty<AddressBookRecord>();
            }

            if (searchParameters.Others.SelectNonEmptyAndTrim().Any())
            {
                Logger.Warning("Cannot search by word.");
                return Enumerable.Empty<AddressBookRecord>();
            }

            // The capacity is the target count: with Offset 10 and Count 5, up to 15 matches are
            // collected. If both are 0, the loop never runs.
            var records = new List<AddressBookRecord>(searchParameters.Offset + searchParameters.Count);
            var nameArray = searchParameters.Names.SelectNonEmptyAndTrim().ToArray();
            var firstName = nameArray.FirstOrDefault();
            // A single name is used only as the first name. With three names, the first and last
            // are sent and the middle one is ignored.
            var lastName = nameArray.Length > 1 ? nameArray.LastOrDefault() : null;

            var page = 1;
            while (records.Count < records.Capacity)
            {
                var jObject = await _client.SearchCustomersAsync(
                    firstName,
                    lastName,
                    searchParameters.TelephoneNumber?.DialString,
                    searchParameters.EmailAddress,
                    page++)
                    .ConfigureAwait(false);

                foreach (var item in ((JArray)jObject["items"]).Cast<JObject>())
                {
                    var abr = GetAddressBookRecordFromJson(item);
                    // The API page may contain customers that fail the local check, and only those
                    // that pass count toward the target.
                    if (abr.MatchesSearchParameters(searchParameters, AddressBookRecordExtensions.NameMatchFlags.None))
                    {
                        records.Add(abr);
                        // This break only leaves the foreach; the while condition then ends the
                        // paging.
                        if (records.Count == records.Capacity)
                            break;
                    }
                }

                // Paging stops once pageNumber reaches totalPages, so a result with zero pages
                // ends after the first request.
                if ((long)jObject["totalPages"] <= (long)jObject["pageNumber"])
                    break;
            }

            // Skipping Offset leaves at most Count records from the end of the collected list.
            return records.Skip(searchParameters.Offset).Take(searchParameters.Count);
        }
    }
}
