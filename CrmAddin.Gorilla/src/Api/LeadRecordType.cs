/*
 * Describes leads: how lead JSON properties map to address book fields, which fields are required
 * and where leads are listed. The cursor pages through "leads" and turns each JSON object into an
 * address book record through these maps. Unlike a company, a lead has a single address block,
 * stored under address, city, state, zip and country_short_name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;

#pragma warning disable 1591 //  Missing XML comment for publicly visible type or member 'Type_or_Member'

namespace CrmAddin.Gorilla.Api
{
    internal class LeadRecordType : GorillaRecordType
    {
        public override bool SupportsCreatePhoneActivityAndShow => false;

        internal static string SingularName => "Lead";
        internal static string PluralName => SingularName + "s";

        /// <summary>
        /// One placeholder, so a lead id is this type's Id followed by "/" and the lead's key.
        /// IdProperty is not overridden here and comes from the base type.
        /// </summary>
        protected override string IdFormat => $"{Id}/{{0}}";
        public override string EntityApiEndPoint => "leads";

        /// <summary>
        /// The JSON mobilenumber maps to Mobile rather than Phone, so both numbers survive as
        /// separate fields.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new
        Dictionary<string, AddressBookFieldDescriptor>
        {
            { "name", AddressBookFieldDescriptor.CompanyName },
            { "title", AddressBookFieldDescriptor.Title },
            { "phonenumber", AddressBookFieldDescriptor.Phone },
            { "mobilenumber", Mobile },
            { "address", AddressBookFieldDescriptor.Street },
            { "city", AddressBookFieldDescriptor.City },
            { "state", AddressBookFieldDescriptor.State },
            { "zip", AddressBookFieldDescriptor.PostalCode },
            { "country_short_name", AddressBookFieldDescriptor.Country },
            { "email", AddressBookFieldDescriptor.Email },
            { "website", AddressBookFieldDescriptor.Website }
        };

        /// <summary>
        /// Exact reverse of the map above, with one entry per descriptor and eleven entries in
        /// each, so every descriptor converts back to the JSON name it was read from.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new
        Dictionary<AddressBookFieldDescriptor, string>
        {
            { AddressBookFieldDescriptor.CompanyName, "name" },
            { AddressBookFieldDescriptor.Title, "title" },
            { AddressBookFieldDescriptor.Phone, "phonenumber" },
            { Mobile, "mobilenumber" },
            { AddressBookFieldDescriptor.Street, "address" },
            { AddressBookFieldDescriptor.City, "city" },
            { AddressBookFieldDescriptor.State, "state" },
            { AddressBookFieldDescriptor.PostalCode, "zip" },
            { AddressBookFieldDescriptor.Country, "country_short_name" },
            { AddressBookFieldDescriptor.Email, "email" },
            { AddressBookFieldDescriptor.Website, "website" }
        };

        /// <summary>
        /// The lead name, stored as the company name, is the required descriptor and is mapped
        /// from the "name" property of the lead JSON.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = {
            AddressBookFieldDescriptor.CompanyName
        };

        public LeadRecordType(GorillaAddin addin) : base(addin, "Lead", "Lead", false)
        {

        }

        public override Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters) => throw new NotImplementedException();
    }
}
