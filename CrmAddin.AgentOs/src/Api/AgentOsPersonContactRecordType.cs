/*
 * Describes the linked contacts of a person as an address book record type, passing personcontacts
 * as its id to the base type. Two maps translate between contact JSON property names and address
 * book field descriptors. They mirror each other entry for entry, and ContactMobile uses the
 * Mobile descriptor shared with the person type. The type requires no fields and offers no search,
 * so its records come only from the cursor. The cursor assigns each contact an id built from its
 * owning person.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.AgentOs.Api
{
    internal class AgentOsPersonContactRecordType : CrmRecordType
    {
        internal static string SingularName => "Person of contact";

        public AgentOsPersonContactRecordType(AgentOsAddin addin)
            : base(addin, "personcontacts", SingularName, false)
        {
        }

        /// <summary>
        /// Maps each contact JSON property to its field. There is no website entry, so a contact
        /// carries its person's URL only inside the id the cursor gives it.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            ["ContactAddress1"] = AddressBookFieldDescriptor.Street,
            ["ContactAddress2"] = AddressBookFieldDescriptor.City,
            ["ContactAddress3"] = AddressBookFieldDescriptor.County,
            ["ContactAddress4"] = AddressBookFieldDescriptor.State,
            ["ContactPostcode"] = AddressBookFieldDescriptor.PostalCode,
            ["ContactCountry"] = AddressBookFieldDescriptor.Country,
            ["ContactTitle"] = AddressBookFieldDescriptor.Title,
            ["ContactForename"] = AddressBookFieldDescriptor.FirstName,
            ["ContactSurname"] = AddressBookFieldDescriptor.LastName,
            ["ContactType"] = AddressBookFieldDescriptor.ContactType,
            ["ContactEmail"] = AddressBookFieldDescriptor.Email,
            ["ContactLandline"] = AddressBookFieldDescriptor.Phone,
            ["ContactMobile"] = AgentOsPersonRecordType.Mobile,
            ["ContactFax"] = AddressBookFieldDescriptor.Fax,
            ["ContactNotes"] = AddressBookFieldDescriptor.Notes
        };

        /// <summary>
        /// Maps each field back to the contact JSON property it comes from.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            [AddressBookFieldDescriptor.Street] = "ContactAddress1",
            [AddressBookFieldDescriptor.City] = "ContactAddress2",
            [AddressBookFieldDescriptor.County] = "ContactAddress3",
            [AddressBookFieldDescriptor.State] = "ContactAddress4",
            [AddressBookFieldDescriptor.PostalCode] = "ContactPostcode",
            [AddressBookFieldDescriptor.Country] = "ContactCountry",
            [AddressBookFieldDescriptor.Title] = "ContactTitle",
            [AddressBookFieldDescriptor.FirstName] = "ContactForename",
            [AddressBookFieldDescriptor.LastName] = "ContactSurname",
            [AddressBookFieldDescriptor.ContactType] = "ContactType",
            [AddressBookFieldDescriptor.Email] = "ContactEmail",
            [AddressBookFieldDescriptor.Phone] = "ContactLandline",
            [AgentOsPersonRecordType.Mobile] = "ContactMobile",
            [AddressBookFieldDescriptor.Fax] = "ContactFax",
            [AddressBookFieldDescriptor.Notes] = "ContactNotes"
        };

        public override string GetAbrIdFromJson(JObject json)
        {
            return ""; // required because we cannot generate unique ids from here.
        }

        /// <summary>
        /// Contacts cannot be searched; calling this throws NotSupportedException.
        /// </summary>
        public override Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// No field is required here, although the cursor still drops contacts that have no name.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors => System.Array.Empty<AddressBookFieldDescriptor>();
    }
}
