/*
 * Maps a contact returned by the service as JSON onto address book fields, through the maps and
 * definitions the base record type reads. It mirrors the candidate type, and also maps the
 * "customer" property to the company name. Each phone_numbers entry becomes its own phone field.
 * The id "contact" selects the "contact" array in search responses, and it is matched against the
 * first '|' part of a record id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.MelleNix.Api
{
    internal class ContactRecordType : MelleNixRecordType
    {
        internal static string SingularName => "Contact";
        /// <summary>
        /// Stored in settings and shown in the config grid; Load matches it case-insensitively.
        /// </summary>
        internal static string PluralName => SingularName + "s";

        /// <summary>
        /// Keys are JSON property names; nameof(Name).ToLower() gives "name".
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
            { nameof(Name).ToLower(), AddressBookFieldDescriptor.ContactName },
            { "customer", AddressBookFieldDescriptor.CompanyName },
            { "email", AddressBookFieldDescriptor.Email },
            { "profile_picture_url", AddressBookFieldDescriptor.Picture },
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
        {
        };

        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>()
        {
            new DynamicDescriptorDefinition
            {
                // One phone field per matched array element; the index placeholder keeps their ids
                // distinct.
                AbfdIdExpression = "Phone_@(index)",
                AbfValueExpression = "@(value)",
                Selector = "phone_numbers[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Phone,
            },
        };

        /// <summary>
        /// A contact must carry a name to be a valid record.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[] { AddressBookFieldDescriptor.ContactName };

        /// <summary>
        /// "contact" is the key read from search results and the first part of a record id.
        /// </summary>
        public ContactRecordType(ICrmAddin addin) : base(addin, "contact", SingularName)
        {
        }

        public override Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            throw new NotImplementedException();
        }
    }
}
