/*
 * Describes contacts that belong to a company: how their JSON fields map to address book fields
 * and how their record ids are built. The cursor lists them per company through the endpoint
 * template and stamps each contact with its company id, which GetAbrIdFromJson then folds into the
 * id. Lead and Company follow the same shape but use one-part ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

#pragma warning disable 1591 //  Missing XML comment for publicly visible type or member 'Type_or_Member'

namespace CrmAddin.Gorilla.Api
{
    internal class CompanyContactRecordType : GorillaRecordType
    {
        public override bool SupportsCreatePhoneActivityAndShow => false;

        internal static string SingularName => "Company Contact";
        internal static string PluralName => SingularName + "s";

        /// <summary>
        /// Two placeholders, the contact's userid and then its company id: for userid "42" and
        /// companyId "7" the result is this type's Id followed by "/42/7".
        /// </summary>
        protected override string IdFormat => $"{Id}/{{0}}/{{1}}";
        protected override string IdProperty => "userid";

        /// <summary>
        /// This is a format template: the cursor fills {0} with a company id, so "7" becomes
        /// "company/7/contacts".
        /// </summary>
        public override string EntityApiEndPoint => "company/{0}/contacts";

        public override string GetAbrIdFromJson(JObject json)
        {
            var id = (string)json[IdProperty];
            var companyId = (string)json["companyId"];
            // Without a userid there is no id; a missing companyId still formats, leaving the last
            // segment empty.
            if (id == null) return null;
            return String.Format(IdFormat, id , companyId);
        }

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new
        Dictionary<string, AddressBookFieldDescriptor>
        {
            { "firstname", AddressBookFieldDescriptor.FirstName },
            { "lastname", AddressBookFieldDescriptor.LastName },
            { "title", AddressBookFieldDescriptor.Title },
            { "phonenumber", AddressBookFieldDescriptor.Phone },
            { "mobilenumber", Mobile },
            { "email", AddressBookFieldDescriptor.Email }
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new
        Dictionary<AddressBookFieldDescriptor, string>
        {
            { AddressBookFieldDescriptor.FirstName, "firstname" },
            { AddressBookFieldDescriptor.LastName, "lastname" },
            { AddressBookFieldDescriptor.Title, "title" },
            { AddressBookFieldDescriptor.Phone, "phonenumber" },
            { Mobile, "mobilenumber" },
            { AddressBookFieldDescriptor.Email, "email" }
        };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = {
            AddressBookFieldDescriptor.FirstName,
            AddressBookFieldDescriptor.LastName
        };

        public CompanyContactRecordType(GorillaAddin addin) : base(addin, "CompanyContact", "CompanyContact", false)
        {

        }

        public override Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters) => throw new NotImplementedException();
    }
}
