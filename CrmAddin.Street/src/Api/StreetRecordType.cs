/*
 * Defines the shared base for the Street record types. Each subclass supplies an API endpoint, a
 * map from JSON paths to address book fields and any dynamic field rules. SearchAsync serves two
 * kinds of request through the addin's client. A request with an ID fetches one record. A request
 * without one runs a phone or email search, and every item in the response's "data" array is
 * turned into a record by the inherited GetAddressBookRecordFromJson.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Street.Api
{
    internal abstract class StreetRecordType : CrmRecordType
    {
        // JSON path of a record's fields under one item of the response's "data".
        protected const string BasePath = "attributes.";

        public abstract string EntityApiEndPoint { get; }
        /// <summary>
        /// Searching is off unless a subclass overrides this, so SearchAsync throws for such types.
        /// </summary>
        public virtual bool SupportsSearching => false;
        public override bool SupportsShowRecord => true;
        public override bool SupportsShowRecordInEditMode => true;
        public override bool SupportsCreatePhoneActivity => false;
        public override bool SupportsCreatePhoneActivityAndShow => false;
        public override bool SupportsCreatePhoneActivityAndEdit => false;

        /// <summary>
        /// Record IDs are the type ID, a slash and the remote ID, so with a type ID of "Tenant" and
        /// a remote ID of 42 the record ID is "Tenant/42".
        /// </summary>
        protected override string IdFormat => base.Id + "/{0}";

        /// <summary>
        /// The field maps start empty here, and each subclass replaces the ones it needs.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>();

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>();

        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>();

        /// <summary>
        /// With no required descriptors by default, no field is mandatory unless a subclass lists
        /// some.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = Array.Empty<AddressBookFieldDescriptor>();

        public StreetRecordType(ICrmAddin addin, string id, string name, bool canCreate = false)
            : base(addin, id, name, canCreate)
        {
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            if (!SupportsSearching)
            {
                throw new NotSupportedException($"{Id} does not support searching.");
            }

            StreetAddin addin = Addin as StreetAddin;

            // An ID lookup takes priority, and the phone and email search is skipped when an ID is
            // given.
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                // An ID that belongs to another record type gives an empty result rather than an
                // error, so callers can offer the same ID to each type.
                if (!searchParameters.Id.StartsWith(Id + "/", StringComparison.Ordinal))
                {
                    return Enumerable.Empty<AddressBookRecord>();
                }

                // For the "enquiries" endpoint, a record is built from the ID alone, with no
                // request made.
                if (EntityApiEndPoint == "enquiries")
                {
                    AddressBookRecord enquiry = new AddressBookRecord(this, searchParameters.Id);

                    return new[] { enquiry };
                }

                // Split('/')[1] takes the text after the first slash, so "Tenant/42" sends "42" to
                // the client. A single-record response holds one object under "data".
                JObject json = await addin.Client.GetAsync(EntityApiEndPoint, searchParameters.Id.Split('/')[1]).ConfigureAwait(false);

                return new[] { GetAddressBookRecordFromJson(json["data"] as JObject) };
            }

            List<AddressBookRecord> results = new List<AddressBookRecord>();

            // The phone number is sent in E.164 form, or null when no number is given. The email
            // address is passed through unchanged.
            JObject searchResults = await addin.Client.SearchAsync(EntityApiEndPoint, searchParameters.TelephoneNumber?.E164, searchParameters.EmailAddress).ConfigureAwait(false);

            // The search response's "data" must be a JSON array of objects, because the casts
            // throw otherwise.
            foreach (JObject value in ((JArray)searchResults["data"]).Cast<JObject>())
            {
                AddressBookRecord result = GetAddressBookRecordFromJson(value);

                results.Add(result);
            }

            return results;
        }

        /// <summary>
        /// These clones of the standard Phone and Street descriptors get distinct names, so a
        /// mobile number and extra address lines each map to their own field.
        /// </summary>
        public static AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");

        public static AddressBookFieldDescriptor Street2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 2");

        public static AddressBookFieldDescriptor Street3 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 3");

        public static AddressBookFieldDescriptor Street4 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 4");
    }
}
