/*
 * Converts contact JSON records to address book records through a pair of matching property and
 * descriptor tables, and builds each record's composite id from its customer and contact ids. A
 * search either fetches one contact by the contact part of that id or passes the search parameters
 * to the REST client. In both cases it turns every object in the returned "records" array into an
 * address book record. ListAsync does the same for one page of the contact list. Both lookups
 * reach the client by casting Addin to RevIOAddin, so the type has to be built with that add-in.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.RevIO.Api
{
    [Newtonsoft.Json.JsonObject(ItemNullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    internal class ContactRecordType : CrmRecordType
    {
        internal static string SingularName => "Contact";
        internal static string PluralName => SingularName + "s";

        /// <summary>
        /// Mobile, Street2 and PostalCodeExt are made from the Phone, Street and PostalCode
        /// descriptors under new names, and they stand for mobile, line_2 and postal_code_extension
        /// in both maps below.
        /// </summary>
        internal static AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");
        internal static AddressBookFieldDescriptor Street2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street2");
        internal static AddressBookFieldDescriptor PostalCodeExt = AddressBookFieldDescriptor.PostalCode.CloneWithNewName("PostalCodeExt");

        /// <summary>
        /// Turns JSON property names into field descriptors. DescriptorToPropertyMap below holds
        /// the same twelve pairs in reverse, so a field added or renamed here needs the matching
        /// entry there as well.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            {"name", AddressBookFieldDescriptor.ContactName},
            {"company", AddressBookFieldDescriptor.CompanyName},
            {"fax", AddressBookFieldDescriptor.Fax},
            {"phone", AddressBookFieldDescriptor.Phone},
            {"mobile", Mobile},
            {"email", AddressBookFieldDescriptor.Email},
            {"line_1", AddressBookFieldDescriptor.Street},
            {"line_2", Street2},
            {"city", AddressBookFieldDescriptor.City},
            {"state_or_province", AddressBookFieldDescriptor.State},
            {"postal_code", AddressBookFieldDescriptor.PostalCode},
            {"postal_code_extension", PostalCodeExt},
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            {AddressBookFieldDescriptor.ContactName, "name"},
            {AddressBookFieldDescriptor.CompanyName, "company"},
            {AddressBookFieldDescriptor.Fax, "fax"},
            {AddressBookFieldDescriptor.Phone, "phone"},
            {Mobile, "mobile"},
            {AddressBookFieldDescriptor.Email, "email"},
            {AddressBookFieldDescriptor.Street, "line_1"},
            {Street2, "line_2"},
            {AddressBookFieldDescriptor.City, "city"},
            {AddressBookFieldDescriptor.State, "state_or_province"},
            {AddressBookFieldDescriptor.PostalCode, "postal_code"},
            {PostalCodeExt, "postal_code_extension"},
        };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
        {
            AddressBookFieldDescriptor.ContactName,
            AddressBookFieldDescriptor.CompanyName,
            AddressBookFieldDescriptor.City,
        };

        public ContactRecordType(ICrmAddin addin)
            : base(addin, "Contact", "Contact", false, false, (RelatedDataRecordType[])null, false)
        { }

        /// <summary>
        /// customer_id is the lookup part of the composite id, while contact_id is read separately
        /// in GetAbrIdFromJson.
        /// </summary>
        protected override string IdProperty => "customer_id";

        public override string GetAbrIdFromJson(Newtonsoft.Json.Linq.JObject json)
        {
            // Example: customer_id "12" and contact_id "7" give "Customer:12;Contact:7". Without a
            // customer_id the record gets no id at all, while a missing contact_id still yields
            // "Customer:12;Contact:" because a null string concatenates as empty.
            string sLookupID = (string)json[IdProperty];
            string sID = (string)json["contact_id"];
            if (sLookupID == null) { return null; }
            return "Customer:" + sLookupID + ";Contact:" + sID;
        }

        public async override Task<IEnumerable<AddressBookRecord>> SearchAsync(IXRIRIX.Common.Core.SearchParameters searchParameters)
        {
            RevIOAddin addin = Addin as RevIOAddin;
            // An id search ignores every other parameter and makes a single request.
            if (!searchParameters.Id.IsNullOrEmpty())
            {
                // Only the part after ";Contact:" is sent, escaped because it becomes a path
                // segment of Contacts/{id}. A null response gives an empty result rather than an
                // error.
                var jContact = await addin.Client.GetCustomerAsync(Uri.EscapeDataString(GetContactIdFromAbrId(searchParameters.Id))).ConfigureAwait(false);
                if (jContact == null)
                {
                    return Array.Empty<AddressBookRecord>();
                }
                return new[] { GetAddressBookRecordFromJson(jContact) };
            }

            var jResult = await addin.Client.SearchAsync(searchParameters).ConfigureAwait(false);
            // A response without "records" counts as no matches, and each element must be a JSON
            // object for the Cast below to succeed.
            var jArray = (Newtonsoft.Json.Linq.JArray)jResult["records"] ?? new Newtonsoft.Json.Linq.JArray();
            using (var results = new BlockingCollection<AddressBookRecord>())
            {
                var tasks = new List<Task>();
                foreach (Newtonsoft.Json.Linq.JObject jContact in jArray.Cast<Newtonsoft.Json.Linq.JObject>())
                {
                    var contactAbr = GetAddressBookRecordFromJson(jContact);
                    results.Add(contactAbr);
                }

                await Task.WhenAll(tasks).ConfigureAwait(false);
                // Records come out in the order they were added, which for a search is the order
                // of the client's de-duplicated merge.
                return results.ToArray();
            }
        }

        /// <summary>
        /// Contacts are fetched by contact_id, so "Customer:12;Contact:7" gives "7". Any other id is
        /// used as it stands.
        /// </summary>
        private static string GetContactIdFromAbrId(string abrId)
        {
            const string marker = ";Contact:";
            // The first ";Contact:" found splits the id, so everything after it is returned
            // unchanged, even if it contains further separators.
            int start = abrId.IndexOf(marker, StringComparison.Ordinal);
            return start < 0 ? abrId : abrId.Substring(start + marker.Length);
        }

        /// <summary>
        /// Fetches one page of contacts. pageNumber and pageSize go straight into the client's
        /// search.page and search.page_size query values, and the records are converted exactly as
        /// in SearchAsync.
        /// </summary>
        internal async Task<AddressBookRecord[]> ListAsync(int pageNumber, int pageSize)
        {
            RevIOAddin addin = Addin as RevIOAddin;

            var jResult = await addin.Client.ListAsync(pageNumber, pageSize).ConfigureAwait(false);
            var jArray = (Newtonsoft.Json.Linq.JArray)jResult["records"] ?? new Newtonsoft.Json.Linq.JArray();
            using (var results = new BlockingCollection<AddressBookRecord>())
            {
                var tasks = new List<Task>();
                foreach (Newtonsoft.Json.Linq.JObject jContact in jArray.Cast<Newtonsoft.Json.Linq.JObject>())
                {
                    var contactAbr = GetAddressBookRecordFromJson(jContact);
                    results.Add(contactAbr);
                }

                await Task.WhenAll(tasks).ConfigureAwait(false);
                return results.ToArray();
            }
        }

    }
}
