/*
 * Defines company contacts, which in Cockpit belong to a company. Ids read from JSON are prefixed
 * with the owning company's path when one is present. Creating a contact first finds a company
 * whose name equals the entered company name. It only checks the first 1000 search hits and
 * ignores case. If no such company exists it creates one, then posts the contact under that
 * company. Requests use the "CompanyContacts" resource, while PopPath reports "contacts".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

using Newtonsoft.Json.Linq;

namespace CrmAddin.RecruitNowCockpit.Api
{
    /// <summary>
    ///     The 'Contact' Record Type for the RecruitNow cockpit HoneyComb server
    /// </summary>
    internal class RncCompanyContactRecordType : RncRecordType
    {
        internal const string SingularName = "Contact";
        internal const string PluralName = "Contacts";
        /// <summary>
        /// Differs from PluralName, so requests and the IdFormat prefix use "CompanyContacts".
        /// </summary>
        internal const string ResourceId = "CompanyContacts";

        /// <summary>
        /// Without this override PopPath would be the lower-cased Id, "companycontacts".
        /// </summary>
        internal override string PopPath => "contacts";

        internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");

        internal RncCompanyContactRecordType(RecruitNowCockpitAddin addin)
            : base(addin, ResourceId, SingularName)
        {}

        /// <summary>
        /// Only the first related company is considered. For example, a base id X with company id
        /// 42 becomes "Companies/42/X". Without a company id the base id is returned unchanged.
        /// </summary>
        public override string GetAbrIdFromJson(JObject json)
        {
            var id = base.GetAbrIdFromJson(json);
            var companyId = ((string)json.SelectToken("companyRelatedContacts[0].company.id"));

            return string.IsNullOrEmpty(companyId) ? id : $"Companies/{companyId}/{id}";
        }

        /// <summary>
        /// The company name is read from the first related company. It is written back as a flat
        /// "companyName", which CreateRecordAsync removes.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =

            new Dictionary<string, AddressBookFieldDescriptor>
            {
                { "firstName", AddressBookFieldDescriptor.FirstName},
                { "lastName", AddressBookFieldDescriptor.LastName},
                { "companyRelatedContacts[0].company.name", AddressBookFieldDescriptor.CompanyName},
                { "internalRemarks", AddressBookFieldDescriptor.Notes},
                { "emailAddress", AddressBookFieldDescriptor.Email},
                { "phoneNumber.number", AddressBookFieldDescriptor.Phone},
                { "mobilePhoneNumber.number", Mobile},
                { "jobTitle", AddressBookFieldDescriptor.JobTitle},
                { "linkedInUrl", AddressBookFieldDescriptor.Website},
            };
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>
            {
                { AddressBookFieldDescriptor.FirstName, "firstName"},
                { AddressBookFieldDescriptor.LastName, "lastName"},
                { AddressBookFieldDescriptor.CompanyName, "companyName"},
                { AddressBookFieldDescriptor.Notes, "internalRemarks"},
                { AddressBookFieldDescriptor.Email, "emailAddress"},
                { AddressBookFieldDescriptor.Phone, "phoneNumber"},
                { Mobile, "mobilePhoneNumber"},
                { AddressBookFieldDescriptor.JobTitle, "jobTitle"},
                { AddressBookFieldDescriptor.Website, "linkedInUrl"}
            };
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
        {
            AddressBookFieldDescriptor.FirstName,
            AddressBookFieldDescriptor.LastName,
            AddressBookFieldDescriptor.Email,
            AddressBookFieldDescriptor.CompanyName,
            AddressBookFieldDescriptor.JobTitle
        };

        /// <summary>
        /// Replaces the base create, which posts straight to the resource id, with a find-or-create
        /// of the company followed by a post under that company's path.
        /// </summary>
        internal override async Task<AddressBookRecord> CreateRecordAsync(AddressBookRecord addressBookRecord)
        {
            var json = GetJsonFromAddressBookRecord(addressBookRecord);

            /* The "companyName" field is not used. Instead we are obligated to either create or find a
             * corresponding company record. */
            json.Remove("companyName");

            // The company name is the search filter. Only the first page of up to 1000 hits is
            // examined.
            var page = await _cockpit.Client.SearchAsync("Companies", addressBookRecord.CompanyName, 0, 1000)
                .ConfigureAwait(false);

            // The search can return partial matches, so an exact name is required, ignoring case.
            // "Acme" matches "ACME", but not "Acme Holding". A missing company name matches
            // nothing.
            var companyId = page.Results.FirstOrDefault(r => r.Name.Equals(addressBookRecord.CompanyName, StringComparison.OrdinalIgnoreCase))?.Id;
            if (companyId == null)
            {
                // The new company is created with only its name; none of the contact's other
                // fields are copied to it.
                var newCompany = await _cockpit.Client.CreateRecordAsync("Companies", new JObject(
                    new JProperty("name", addressBookRecord.CompanyName))).ConfigureAwait(false);

                companyId = (string)newCompany["id"];

                Logger.Info($"Created new company {companyId} named '{addressBookRecord.CompanyName}' for new contact named '{addressBookRecord.ContactName}'.");
            }

            // The server's response, not the submitted JSON, becomes the returned record.
            json = await _cockpit.Client.CreateRecordAsync($"Companies/{companyId}/companycontacts", json).ConfigureAwait(false);

            return GetAddressBookRecordFromJson(json);
        }
    }
}
