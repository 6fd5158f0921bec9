/*
 * Describes TOPdesk operators as a record type read from the "operators" endpoint, without
 * creating records or phone activities. Incoming JSON is mapped through PropertyToDescriptorMap.
 * DescriptorToPropertyMap gives the property for each field in the other direction and splits the
 * name into first and last name.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Topdesk.Api
{
    internal class OperatorRecordType : TopdeskRecordType
    {
        internal static string SingularName => "Operator";
        internal static string PluralName => SingularName + "s";
        public override bool SupportsCreatePhoneActivity => false;
        public override bool SupportsCreatePhoneActivityAndShow => false;
        /// <summary>
        /// This empty list replaces the one the base class builds from the map keys, so the cursor
        /// passes GetListAsync an empty field list for operators.
        /// </summary>
        public override string[] QueryFields { get; } = Array.Empty<string>();

        public override string EntityApiEndPoint => "operators";
        /// <summary>
        /// The cursor asks for pages of 100 and stops at the first page that returns fewer.
        /// </summary>
        public override int ApiPageSize => 100;

        /// <summary>
        /// The display name comes from the single "dynamicName" property, whereas the reverse map
        /// uses separate "firstName" and "surName" properties.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new()
                {
                    { "branch.name", AddressBookFieldDescriptor.CompanyName },
                    { "dynamicName", AddressBookFieldDescriptor.ContactName },
                    { "comments", AddressBookFieldDescriptor.Notes },
                    { "email", AddressBookFieldDescriptor.Email },
                    { "faxNumber", Fax },
                    { "mobileNumber", Mobile },
                    { "telephone", AddressBookFieldDescriptor.Phone },
                    { "department.name", AddressBookFieldDescriptor.Department },
                };
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new()
                {
                    { AddressBookFieldDescriptor.FirstName, "firstName" },
                    { AddressBookFieldDescriptor.LastName, "surName" },
                    { AddressBookFieldDescriptor.Notes, "comments" },
                    { AddressBookFieldDescriptor.Email, "email" },
                    { Fax, "faxNumber" },
                    { Mobile, "mobileNumber" },
                    { AddressBookFieldDescriptor.Phone, "telephone" },
                };


        /// <summary>
        /// Both name parts are required, matching the two name properties in the reverse map.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
            {
                AddressBookFieldDescriptor.FirstName,
                AddressBookFieldDescriptor.LastName,
            };

        public OperatorRecordType(ICrmAddin addin)
        : base(addin, SingularName, SingularName, false)
        {
        }
    }
}
