/*
 * Base for QuickBooks Online address-book record types: it pages through entities with a SQL-like
 * query sent through the add-in's Client and converts each returned JSON object into an
 * AddressBookRecord. Two dictionaries map dotted JSON property paths to address-book field
 * descriptors in both directions. Subclasses supply the entity id, which is also the query table
 * name, and the response property that holds the result array. Searching is not supported, so
 * records come only from paging.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;

namespace CrmAddin.QuickBooksOnline.Api
{
    internal abstract class QuickBooksOnlineRecordType : CrmRecordType
    {
        public QuickBooksOnlineRecordType(ICrmAddin addin, string id, string name, bool canCreate) :
            base(addin, id, name, canCreate, false, null, false)
        { }

        /// <summary>
        /// Requires Addin to be a QuickBooksOnlineAddin, whose Client sends the query; pages are
        /// numbered from 1.
        /// </summary>
        internal async Task<AddressBookRecord[]> ListAsync(int pageNumber, int pageSize)
        {
            var dataStore = Addin as QuickBooksOnlineAddin;

            // pageNumber 3 with pageSize 50 gives "SELECT * FROM Customer STARTPOSITION 100
            // MAXRESULTS 50".
            var query = $"SELECT * FROM {Id} STARTPOSITION {(pageNumber - 1) * pageSize} MAXRESULTS {pageSize}";

            var resource = "query?query=" + query;
            var responseData = await dataStore.Client.GetList(resource)
                .ConfigureAwait(false);

            // When the response has no result property, for example on a page past the last
            // record, an empty array is used so no records are returned.
            var entities = (JArray)(responseData["QueryResponse"][ListResponseDataProperty])
                ?? new JArray();

            // Records keep the response order and are copied out with ToArray before the
            // collection is disposed.
            using (var results = new BlockingCollection<AddressBookRecord>())
            {
                var tasks = new List<Task>();
                foreach (JObject customer in entities.Cast<JObject>())
                {
                    AddressBookRecord page = GetAddressBookRecordFromJson(customer);
                    results.Add(page);
                }

                await Task.WhenAll(tasks).ConfigureAwait(false);

                return results.ToArray();
            }
        }

        /// <summary>
        /// Ids take the form "&lt;entity&gt;/{0}", so 58 filling {0} gives "Customer/58".
        /// </summary>
        protected override string IdFormat => ListResponseDataProperty + "/{0}";
        protected override string IdProperty => "Id";

        /// <summary>
        /// Cloned from Phone under new names so the two extra phone fields get distinct
        /// descriptors; being static, both maps below share these same instances as keys and
        /// values.
        /// </summary>
        public static AddressBookFieldDescriptor AlternatePhone = AddressBookFieldDescriptor.Phone.CloneWithNewName("AlternatePhone");
        public static AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");

        /// <summary>
        /// Keys are dotted paths into the entity JSON, e.g. "BillAddr.City" is City inside the
        /// nested BillAddr object.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "GivenName", AddressBookFieldDescriptor.FirstName },
            { "FamilyName", AddressBookFieldDescriptor.LastName },
            { "CompanyName", AddressBookFieldDescriptor.CompanyName },
            { "DisplayName", AddressBookFieldDescriptor.ContactName },
            { "BillAddr.Line1", AddressBookFieldDescriptor.Street },
            { "BillAddr.City", AddressBookFieldDescriptor.City },
            { "BillAddr.PostalCode", AddressBookFieldDescriptor.PostalCode },
            { "PrimaryPhone.FreeFormNumber", AddressBookFieldDescriptor.Phone },
            { "AlternatePhone.FreeFormNumber", QuickBooksOnlineRecordType.AlternatePhone },
            { "Mobile.FreeFormNumber", QuickBooksOnlineRecordType.Mobile },
            { "PrimaryEmailAddr.Address", AddressBookFieldDescriptor.Email },
            { "Notes", AddressBookFieldDescriptor.Notes }
        };

        /// <summary>
        /// Inverse of PropertyToDescriptorMap with the same twelve pairs; keep both in step so a
        /// field read from a property is written back to that same property.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            { AddressBookFieldDescriptor.FirstName, "GivenName" },
            { AddressBookFieldDescriptor.LastName,"FamilyName" },
            { AddressBookFieldDescriptor.CompanyName, "CompanyName" },
            { AddressBookFieldDescriptor.ContactName,"DisplayName" },
            { AddressBookFieldDescriptor.Street,"BillAddr.Line1" },
            { AddressBookFieldDescriptor.City, "BillAddr.City" },
            { AddressBookFieldDescriptor.PostalCode, "BillAddr.PostalCode" },
            { AddressBookFieldDescriptor.Phone, "PrimaryPhone.FreeFormNumber" },
            { QuickBooksOnlineRecordType.AlternatePhone, "AlternatePhone.FreeFormNumber" },
            { QuickBooksOnlineRecordType.Mobile, "Mobile.FreeFormNumber" },
            { AddressBookFieldDescriptor.Email, "PrimaryEmailAddr.Address" },
            { AddressBookFieldDescriptor.Notes, "Notes" }
        };

        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>();

        /// <summary>
        /// Name of the property under QueryResponse holding the result array, e.g. "Vendor".
        /// </summary>
        protected abstract string ListResponseDataProperty { get; }

        /// <summary>
        /// A record must carry a contact name, which maps to DisplayName.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[] { AddressBookFieldDescriptor.ContactName };

        /// <summary>
        /// Records can be shown and opened for editing, but phone activities cannot be created for
        /// them.
        /// </summary>
        public override bool SupportsShowRecord => true;

        public override bool SupportsShowRecordInEditMode => true;

        public override bool SupportsCreatePhoneActivity => false;

        public override bool SupportsCreatePhoneActivityAndShow => false;

        public override bool SupportsCreatePhoneActivityAndEdit => false;

        // Records are only read through the cursor (cached mode).
        public override Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters) => throw new NotSupportedException();
    }
}
