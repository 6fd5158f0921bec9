/*
 * Defines the Company record type purely through field maps and a required list. Search, fetch and
 * create come unchanged from RncRecordType. As with the other types, the phone number is read from
 * "phoneNumber.number" but written as "phoneNumber", which the base class then converts into a
 * number object. The logo is read as base64 through the base Picture handling.
 */
using System;
using System.Collections.Generic;

using CrmAddin.Common;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;

using Newtonsoft.Json.Linq;

namespace CrmAddin.RecruitNowCockpit.Api
{
    /// <summary>
    ///     The 'Company' Record Type for the RecruitNow cockpit HoneyComb server
    /// </summary>
    internal class RncCompanyRecordType : RncRecordType
    {
        internal const string SingularName = "Company";
        internal const string PluralName = "Companies";
        /// <summary>
        /// The plural name is also the resource path and the IdFormat prefix, giving
        /// "Companies/{0}". RncCompanyContactRecordType searches and creates companies under this
        /// same literal path.
        /// </summary>
        internal const string ResourceId = PluralName;

        internal RncCompanyRecordType(RecruitNowCockpitAddin addin)
            : base(addin, ResourceId, SingularName)
        {}

        /// <summary>
        /// City is read from the geo-location town. Street and postal code sit directly under
        /// "address".
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =

            new Dictionary<string, AddressBookFieldDescriptor>
            {
                {"name", AddressBookFieldDescriptor.CompanyName},
                {"websiteUrl", AddressBookFieldDescriptor.Website},
                // Apparently 'politically correct' editors of the Cockpit website wanted to rename 'Location' to 'Town'.
                { "address.geoLocation.town", AddressBookFieldDescriptor.City },
                {"address.geoLocation.country", AddressBookFieldDescriptor.Country},
                {"address.streetName", AddressBookFieldDescriptor.Street},
                {"address.postalCode", AddressBookFieldDescriptor.PostalCode},
                {"phoneNumber.number", AddressBookFieldDescriptor.Phone},
                {"logo.properties.attachment", AddressBookFieldDescriptor.Picture}
            };

        /// <summary>
        /// The same descriptors map back to the same paths, except Phone, which targets the parent
        /// property so the base write step can replace it with an object.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>
            {
                {AddressBookFieldDescriptor.CompanyName, "name"},
                {AddressBookFieldDescriptor.Website, "websiteUrl"},
                // Apparently 'politically correct' editors of the Cockpit website wanted to rename 'Location' to 'Town'.
                { AddressBookFieldDescriptor.City, "address.geoLocation.town" },
                {AddressBookFieldDescriptor.Country, "address.geoLocation.country"},
                {AddressBookFieldDescriptor.Street, "address.streetName"},
                {AddressBookFieldDescriptor.PostalCode, "address.postalCode"},
                {AddressBookFieldDescriptor.Phone, "phoneNumber"},
                {AddressBookFieldDescriptor.Picture, "logo.properties.attachment"}
            };

        /// <summary>
        /// Website, City and Picture are mapped but not required.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
        {
            AddressBookFieldDescriptor.CompanyName,
            AddressBookFieldDescriptor.Phone,
            AddressBookFieldDescriptor.Country,
            AddressBookFieldDescriptor.Street,
            AddressBookFieldDescriptor.PostalCode,
        };
    }
}
