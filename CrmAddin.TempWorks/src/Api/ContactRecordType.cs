/*
 * Describes the contact record type for the TempWorks API: its search endpoint, id property and
 * origin type number, the two-way mapping between API property names and address book fields, a
 * property-to-GUID-name map, and the fields a contact must have. Everything is supplied through
 * overrides and constructor arguments to TempWorksRecordType.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.TempWorks.Api
{
    internal class ContactRecordType : TempWorksRecordType
    {
        protected override int originTypeId => 3;
        protected override string IdProperty => "contactId";


        internal static string SingularName { get; } = "Contact";
        internal static string PluralName { get; } = SingularName + "s";

        protected override string EntityApiEndPoint => "Search/Contacts";
        /// <summary>
        /// Maps API property names to address book fields, using the default case-sensitive
        /// comparer, so "Cell" and "cell" would be different keys; customerName fills the
        /// ContactName field.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>
            {
                ["firstName"] = AddressBookFieldDescriptor.FirstName,
                ["lastName"] = AddressBookFieldDescriptor.LastName,
                ["customerName"] = AddressBookFieldDescriptor.ContactName,
                ["officePhone"] = AddressBookFieldDescriptor.Phone,
                ["Cell"] = CellPhone,
                ["emailAddress"] = AddressBookFieldDescriptor.Email,
            };

        /// <summary>
        /// Inverse of PropertyToDescriptorMap entry for entry, so a field added to one map needs
        /// its counterpart here to map both ways.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
             new Dictionary<AddressBookFieldDescriptor, string>
             {
                 [AddressBookFieldDescriptor.FirstName] = "firstName",
                 [AddressBookFieldDescriptor.LastName] = "lastName",                 
                 [AddressBookFieldDescriptor.ContactName] = "customerName",
                 [AddressBookFieldDescriptor.Phone] = "officePhone",
                 [CellPhone] = "Cell",
                 [AddressBookFieldDescriptor.Email] = "emailAddress",
             };

        public override Dictionary<string, string> PropertyToGuidMap { get; set; } = new Dictionary<string, string>
        {
            ["firstName"] = "FirstName",
            ["lastName"] = "LastName",
            ["officePhone"] = "OfficePhone",
            ["Cell"] = "Cell",
            ["emailAddress"] = "Email",
        };
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
        {
            AddressBookFieldDescriptor.FirstName,
            AddressBookFieldDescriptor.LastName,

        };
        /// <summary>
        /// Removing "RecordType" from nameof(ContactRecordType) gives "Contact", which is passed
        /// beside the literal "Contact".
        /// </summary>
        public ContactRecordType(ICrmAddin addin) : base(addin, nameof(ContactRecordType).Replace("RecordType", ""), "Contact", true) { }
      
    }
}
