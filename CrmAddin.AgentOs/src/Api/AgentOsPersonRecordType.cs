/*
 * Describes one kind of person from the api as an address book record type. Its id is also the
 * path segment the cursor uses to list people of that kind. Two maps translate between person JSON
 * properties and address book field descriptors, mirroring each other entry for entry. Record ids
 * join the type id with the person's OID and PersonURL. Search is not offered, so these records
 * reach the address book only through the cursor.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.AgentOs.Api
{
    internal class AgentOsPersonRecordType : CrmRecordType
    {
        /// <summary>
        /// Cloned from Phone under the name Mobile, so landline and mobile numbers map to separate
        /// descriptors. It is static, so both record types share the same instance.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");

        /// <summary>
        /// The id is passed unchanged to GetPeopleAsync as the type segment of the request path.
        /// </summary>
        public AgentOsPersonRecordType(AgentOsAddin addin, string id, string name)
            : base(addin, id, name, false)
        {
        }

        /// <summary>
        /// PersonURL is mapped to Website, so a person's link becomes part of the record.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            ["Address1"] = AddressBookFieldDescriptor.Street,
            ["Address2"] = AddressBookFieldDescriptor.City,
            ["Address3"] = AddressBookFieldDescriptor.County,
            ["Address4"] = AddressBookFieldDescriptor.State,
            ["Postcode"] = AddressBookFieldDescriptor.PostalCode,
            ["Country"] = AddressBookFieldDescriptor.Country,
            ["Title"] = AddressBookFieldDescriptor.Title,
            ["Forename"] = AddressBookFieldDescriptor.FirstName,
            ["Surname"] = AddressBookFieldDescriptor.LastName,
            ["PersonType"] = AddressBookFieldDescriptor.ContactType,
            ["Email"] = AddressBookFieldDescriptor.Email,
            ["Phone"] = AddressBookFieldDescriptor.Phone,
            ["Mobile"] = Mobile,
            ["PersonURL"] = AddressBookFieldDescriptor.Website
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            [AddressBookFieldDescriptor.Street] = "Address1",
            [AddressBookFieldDescriptor.City] = "Address2",
            [AddressBookFieldDescriptor.County] = "Address3",
            [AddressBookFieldDescriptor.State] = "Address4",
            [AddressBookFieldDescriptor.PostalCode] = "Postcode",
            [AddressBookFieldDescriptor.Country] = "Country",
            [AddressBookFieldDescriptor.Title] = "Title",
            [AddressBookFieldDescriptor.FirstName] = "Forename",
            [AddressBookFieldDescriptor.LastName] = "Surname",
            [AddressBookFieldDescriptor.ContactType] = "PersonType",
            [AddressBookFieldDescriptor.Email] = "Email",
            [AddressBookFieldDescriptor.Phone] = "Phone",
            [AgentOsPersonRecordType.Mobile] = "Mobile",
            [AddressBookFieldDescriptor.Website] = "PersonURL"
        };

        /// <summary>
        /// No field is required for a person record.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = System.Array.Empty<AddressBookFieldDescriptor>();

        public override Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            // Searching is not offered for people.
            throw new System.NotSupportedException();
        }

        public override string GetAbrIdFromJson(JObject json)
        {
            // For type sales, OID 42 and PersonURL u, this gives sales;42;u. The cursor builds
            // contact ids in the same shape with # suffixes.
            return $"{Id};{json["OID"]};{json["PersonURL"]}";
        }
    }
}
