namespace CrmAddin.BusinessCentral
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using IXRIRIX.Common.Core;
    using IXRIRIX.Common.CrmAddin;

    using static IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor;

    /// <summary>
    /// The API v2.0 entities the add-in shows: contacts, customers and vendors. Each maps its
    /// properties to address book fields and searches its entity with one OData filter.
    /// </summary>
    internal abstract class BusinessCentralEntityRecordType : BusinessCentralRecordType
    {
        protected BusinessCentralEntityRecordType(ICrmAddin addin, string id, string name, RelatedDataRecordType[] relatedDataRecordTypes = null)
            : base(addin, id, name, true, relatedDataRecordTypes)
        {
        }

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap =>
            PropertyToDescriptorMap.ToDictionary(p => p.Value, p => p.Key);

        /// <summary>
        /// By id, the record itself; otherwise each given criterion is one term of the filter:
        /// every name, the email, and the number's last four digits in any phone property (the
        /// API keeps numbers as typed). The records found are matched again in SearchEntities.
        /// </summary>
        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            if (!string.IsNullOrEmpty(searchParameters.Id))
                return await SearchById(searchParameters).ConfigureAwait(false);

            var terms = new List<string>();
            var nameProperties = PropertyToDescriptorMap.Where(p => p.Value == ContactName || p.Value == CompanyName).Select(p => p.Key).ToArray();
            foreach (var name in searchParameters.Names?.Where(n => !string.IsNullOrWhiteSpace(n)) ?? Enumerable.Empty<string>())
                terms.Add(AnyContains(nameProperties, name.Trim()));
            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
                terms.Add(AnyContains(new[] { "email" }, searchParameters.EmailAddress));
            var digits = searchParameters.TelephoneNumber?.SearchDigits;
            if (!string.IsNullOrEmpty(digits))
                terms.Add(AnyContains(PropertyToDescriptorMap.Where(p => p.Value.FieldType == FieldType.Phone).Select(p => p.Key), digits.Substring(System.Math.Max(0, digits.Length - 4))));
            if (terms.Count == 0)
                return Enumerable.Empty<AddressBookRecord>();

            var results = new BlockingCollection<AddressBookRecord>();
            await SearchEntities(string.Join(" and ", terms), results, searchParameters).ConfigureAwait(false);
            return results.ToArray();
        }

        private static string AnyContains(IEnumerable<string> properties, string value) =>
            "(" + string.Join(" or ", properties.Select(p => $"contains({p},'{value.Replace("'", "''")}')")) + ")";
    }

    internal class ContactRecordType : BusinessCentralEntityRecordType
    {
        internal const string PluralName = "Contacts";

        public ContactRecordType(BusinessCentralAddin addin) : base(addin, "contacts", "Contact")
        {
        }

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "displayName", ContactName },
            { "companyName", CompanyName },
            { "jobTitle", JobTitle },
            { "phoneNumber", Phone },
            { "mobilePhoneNumber", Mobile },
            { "email", Email },
            { "addressLine1", Street },
            { "addressLine2", Street2 },
            { "city", City },
            { "state", State },
            { "postalCode", PostalCode },
            { "country", Country },
        };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = { ContactName };
    }

    internal class CustomerRecordType : BusinessCentralEntityRecordType
    {
        internal const string PluralName = "Customers";

        public CustomerRecordType(BusinessCentralAddin addin) : base(addin, "customers", "Customer", new RelatedDataRecordType[] { new BusinessCentralRelatedSalesOrdersRecordType(addin) })
        {
        }

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = Company();

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = { CompanyName };

        // Customers and vendors have the same fields.
        internal static Dictionary<string, AddressBookFieldDescriptor> Company() => new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "displayName", CompanyName },
            { "phoneNumber", Phone },
            { "email", Email },
            { "website", Website },
            { "addressLine1", Street },
            { "addressLine2", Street2 },
            { "city", City },
            { "state", State },
            { "postalCode", PostalCode },
            { "country", Country },
        };
    }

    internal class VendorRecordType : BusinessCentralEntityRecordType
    {
        internal const string PluralName = "Vendors";

        public VendorRecordType(BusinessCentralAddin addin) : base(addin, "vendors", "Vendor", new RelatedDataRecordType[] { new BusinessCentralRelatedPurchaseOrdersRecordType(addin) })
        {
        }

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = CustomerRecordType.Company();

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = { CompanyName };
    }
}
