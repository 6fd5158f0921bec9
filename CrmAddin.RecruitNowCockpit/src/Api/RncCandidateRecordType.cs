/*
 * Defines the Candidate record type: which JSON paths map to which address-book fields, and which
 * fields are required. Fetching, searching and creating come from RncRecordType. The two maps are
 * not exact inverses. Phone numbers are read from "phoneNumber.number" but written to
 * "phoneNumber", because the base GetJsonFromAddressBookRecord replaces a written phone string
 * with an object that holds the number. This class's override then adds a consent block to the
 * outgoing JSON.
 */
using System;
using System.Collections.Generic;

using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;

using Newtonsoft.Json.Linq;

namespace CrmAddin.RecruitNowCockpit.Api
{
    /// <summary>
    ///     The 'Candidate' Record Type for the RecruitNow cockpit HoneyComb server
    /// </summary>
    internal class RncCandidateRecordType : RncRecordType
    {
        internal const string SingularName = "Candidate";
        internal const string PluralName = "Candidates";
        /// <summary>
        /// The plural name doubles as the resource id. It is therefore the request path for
        /// searches and creates, and it is the prefix in the base IdFormat, giving
        /// "Candidates/{0}".
        /// </summary>
        internal const string ResourceId = PluralName;

        internal RncCandidateRecordType(RecruitNowCockpitAddin addin)
            : base(addin, ResourceId, SingularName)
        {}

        /// <summary>
        /// A separate descriptor cloned from Phone, so mobile and landline numbers stay in distinct
        /// fields. The same static instance must be the key in both maps for a mobile value to
        /// round-trip.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");

        /// <summary>
        /// Keys are dotted JSON paths. Building is read from the geo-location name, and the base
        /// GetFieldValue also appends the sibling "nameSuffix": for example name "Station" plus
        /// suffix "Noord" reads as "Station Noord".
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =

            new Dictionary<string, AddressBookFieldDescriptor>
            {
                {"firstName", AddressBookFieldDescriptor.FirstName},
                {"lastName", AddressBookFieldDescriptor.LastName},
                // Apparently 'politically correct' editors of the Cockpit website wanted to rename 'Location' to 'Town'.
                { "currentWorkAddress.geoLocation.name", AddressBookFieldDescriptor.Building},
                { "currentWorkAddress.geoLocation.town", AddressBookFieldDescriptor.City },
                {"currentWorkAddress.geoLocation.country", AddressBookFieldDescriptor.Country},
                {"internalRemarks", AddressBookFieldDescriptor.Notes},
                {"emailAddress", AddressBookFieldDescriptor.Email},
                {"phoneNumber.number", AddressBookFieldDescriptor.Phone},
                {"mobilePhoneNumber.number", Mobile},
                {"jobTitle", AddressBookFieldDescriptor.JobTitle},
                {"linkedInUrl", AddressBookFieldDescriptor.Website},
                {"currentEmployer.name", AddressBookFieldDescriptor.CompanyName},
                {"candidatePhoto.properties.attachment", AddressBookFieldDescriptor.Picture}
            };

        /// <summary>
        /// Phone and Mobile point at the parent property rather than ".number", since the base
        /// write step turns their string values into objects. Notes has no HTML conversion on the
        /// way back, unlike reading.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>
            {
                {AddressBookFieldDescriptor.FirstName, "firstName"},
                {AddressBookFieldDescriptor.LastName, "lastName"},
                // Apparently 'politically correct' editors of the Cockpit website wanted to rename 'Location' to 'Town'.
                { AddressBookFieldDescriptor.Building, "currentWorkAddress.geoLocation.name" },
                {AddressBookFieldDescriptor.City, "currentWorkAddress.geoLocation.town"},
                {AddressBookFieldDescriptor.Country, "currentWorkAddress.geoLocation.country"},
                {AddressBookFieldDescriptor.Notes, "internalRemarks"},
                {AddressBookFieldDescriptor.Email, "emailAddress"},
                {AddressBookFieldDescriptor.Phone, "phoneNumber"},
                {Mobile, "mobilePhoneNumber"},
                {AddressBookFieldDescriptor.JobTitle, "jobTitle"},
                {AddressBookFieldDescriptor.Website, "linkedInUrl"},
                {AddressBookFieldDescriptor.Picture, "candidatePhoto.properties.attachment"},
                {AddressBookFieldDescriptor.CompanyName, "currentEmployer.name"}
            };

        /// <summary>
        /// Mobile, Notes, Website and Picture are the mapped fields left out of this list.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
        {
            AddressBookFieldDescriptor.FirstName,
            AddressBookFieldDescriptor.LastName,
            AddressBookFieldDescriptor.Email,
            AddressBookFieldDescriptor.Phone,
            AddressBookFieldDescriptor.CompanyName,
            AddressBookFieldDescriptor.JobTitle,
            AddressBookFieldDescriptor.Building,
            AddressBookFieldDescriptor.City,
            AddressBookFieldDescriptor.Country
        };

        /// <summary>
        /// The base result already carries the owner and the converted phone objects. The consent
        /// block is added last, so it replaces any allowMediation value the base produced. Its
        /// timestamp is the UTC time when the JSON is built.
        /// </summary>
        public override JObject GetJsonFromAddressBookRecord(AddressBookRecord abr)
        {
            var json = base.GetJsonFromAddressBookRecord(abr);

            json["allowMediation"] = new JObject
            {
                /* Must include this by default or record is left with 'GDPR status unknown' icon in Cockpit GUI. If
                 * we are ever enabled to collect GDPR info from the user, then this can become some
                 * sort of variable. */
                new JProperty("consentGiven", true),
                new JProperty("timestamp", DateTime.UtcNow)
            };

            return json;
        }
    }
}
