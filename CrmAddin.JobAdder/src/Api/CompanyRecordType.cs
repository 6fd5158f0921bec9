/*
 * Maps company records between the API's JSON and address-book fields and builds the query for
 * company searches. Field mappings are registered once in the constructor. Companies carry note
 * and job related types but no activities. A company search uses names only.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.JobAdder.Api
{
    class CompanyRecordType : JobAdderRecordType
    {
        internal static string SingularName => "Company";

        internal static string PluralName => "Companies";

        protected override string IdProperty => "companyId";

        /// <summary>
        /// Companies use logo as their photo name, where the person types use photo.
        /// </summary>
        internal override string PhotoName => "logo";

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>();
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>();
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>();

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
            new AddressBookFieldDescriptor[] { AddressBookFieldDescriptor.ContactName };

        internal CompanyRecordType(JobAdderAddin addin)
            : base(addin, "companies", SingularName, true, new RelatedDataRecordType[] { new JobAdderRelatedNoteRecordType(addin), new JobAdderRelatedJobRecordType(addin) })
        {
            Map("name", AddressBookFieldDescriptor.CompanyName);
            // The company name feeds both CompanyName and, through a brace template, ContactName,
            // which is the one required descriptor.
            Map("{name}", AddressBookFieldDescriptor.ContactName, "name");
            Map("phone", AddressBookFieldDescriptor.Phone);
            Map("address.street", AddressBookFieldDescriptor.Street);
            Map("address.city", AddressBookFieldDescriptor.City);
            Map("address.state", AddressBookFieldDescriptor.State);
            Map("address.postalCode", AddressBookFieldDescriptor.PostalCode);
            Map("address.countryCode", AddressBookFieldDescriptor.Country);
            // As with the other types, the picture is mapped from the id property.
            Map(IdProperty, AddressBookFieldDescriptor.Picture, null);
        }

        protected override NameValueCollection GetQueryParameters(SearchParameters searchParameters)
        {
            var result = HttpUtility.ParseQueryString("");
            var names = searchParameters.Names.SelectNonEmptyAndTrim();
            var name = string.Join(" ", names);
            // Phone, email and place criteria are ignored, so a search without names returns an
            // empty collection with no filter at all.
            if (!string.IsNullOrEmpty(name))
            {
                result["Name"] = name;
            }

            return result;
        }
    }
}
