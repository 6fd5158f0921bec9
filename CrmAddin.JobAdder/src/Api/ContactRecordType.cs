/*
 * Maps contact records between the API's JSON and address-book fields and turns contact searches
 * into query parameters. The constructor registers the mappings once and attaches activity, note
 * and job related types. Unlike candidates, contacts carry a job title, an office phone and a
 * company name. Their search also has no Location key.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Web;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.JobAdder.Api
{
    class ContactRecordType : JobAdderRecordType
    {
        internal static string SingularName => "Contact";

        internal static string PluralName => SingularName + "s";

        protected override string IdProperty => "contactId";

        internal override string PhotoName => "photo";

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>();
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>();
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>();

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
            new AddressBookFieldDescriptor[] { AddressBookFieldDescriptor.ContactName };

        internal ContactRecordType(JobAdderAddin addin)
            : base(addin, "contacts", SingularName, true, new RelatedDataRecordType[] { new JobAdderRelatedActivityRecordType(addin), new JobAdderRelatedNoteRecordType(addin), new JobAdderRelatedJobRecordType(addin) })
        {
            // ContactName comes from the first and last name template, while FirstName and
            // LastName are also mapped on their own.
            Map("{firstName} {lastName}", AddressBookFieldDescriptor.ContactName, null);
            Map("firstName", AddressBookFieldDescriptor.FirstName);
            Map("lastName", AddressBookFieldDescriptor.LastName);
            Map("email", AddressBookFieldDescriptor.Email);
            Map("phone", AddressBookFieldDescriptor.Phone);
            // Mobile and OfficePhone are referenced unqualified, so they come from the record
            // type's own hierarchy rather than from AddressBookFieldDescriptor.
            Map("mobile", Mobile);
            Map("position", AddressBookFieldDescriptor.JobTitle);
            Map("officePhone", OfficePhone);
            Map("company.name", AddressBookFieldDescriptor.CompanyName, null);
            Map(IdProperty, AddressBookFieldDescriptor.Picture, null);
        }

        protected override NameValueCollection GetQueryParameters(SearchParameters searchParameters)
        {
            var result = HttpUtility.ParseQueryString("");
            var names = searchParameters.Names.SelectNonEmptyAndTrim();
            // Names are trimmed and joined with spaces; an empty result adds no Name key.
            var name = string.Join(" ", names);
            if (!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.DialString))
            {
                result["Phone"] = "";
            }

            if (!string.IsNullOrEmpty(name))
            {
                result["Name"] = name;
            }

            // Email is passed through as given, without trimming.
            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                result["Email"] = searchParameters.EmailAddress;
            }

            // Only keys with non-empty input are present, so an empty search returns an empty
            // collection.
            return result;
        }
    }
}
