/*
 * Describes the user record type with only first name, last name and email mapped in each
 * direction, and no phone activities. With no GetJsonFromAddressBookRecord override, the base
 * class alone builds outgoing user JSON, so no phone array is added here.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Cliniko.Api {
    internal class UserRecordType : ClinikoRecordType {
        internal const string SingularName = "User";
        internal const string PluralName = "users";

        public override string EntityApiEndPoint => "users";
        public override bool SupportsCreatePhoneActivity => false;
        public override bool SupportsCreatePhoneActivityAndShow => false;

        /// <summary>
        /// Only three fields; the address, company and notes descriptors have no user property
        /// here.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>() {
            { "first_name" , AddressBookFieldDescriptor.FirstName },
            { "last_name" , AddressBookFieldDescriptor.LastName },
            { "email" , AddressBookFieldDescriptor.Email },
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>() {
            { AddressBookFieldDescriptor.FirstName, "first_name" },
            { AddressBookFieldDescriptor.LastName, "last_name" },
            { AddressBookFieldDescriptor.Email, "email" },
        };

        /// <summary>
        /// Phone fields are still read from a phone_numbers array in user JSON, with each entry's
        /// phone_type giving the id suffix, as in Phone_Mobile.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>() {
            new DynamicDescriptorDefinition() {
                AbfdIdExpression = "Phone_@(path:{phone_type})",
                AbfValueExpression = "@(path:{number})",
                Selector = "$.phone_numbers[*]",
                BaseDescriptor = AddressBookFieldDescriptor.Phone
            },
        };

        /// <summary>
        /// Passes false as the last base argument, where the contact and patient types pass true.
        /// </summary>
        public UserRecordType(ICrmAddin addin) : base(addin, "User", "User", false) {
        }
    }
}
