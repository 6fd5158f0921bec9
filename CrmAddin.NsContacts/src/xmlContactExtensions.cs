/*
 * Maps a contact from the server into an address book record, using the addin's record types and
 * phone descriptors.
 */
using Device.VelnoRel.Client.DTO.Json;
using System;
using System.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.NsContacts
{   
    internal static class xmlContactExtensions
    {
        public static AddressBookRecord ToAddressBookRecord(this ContactDto c, NsContactsAddin nsAddin)
        {
           // A contact whose Tags contain shared_domain, ignoring case, becomes a shared record,
           // and any other contact becomes personal. The contact's id becomes the record id, so
           // Save and Delete address the same contact.
           return new AddressBookRecord(c.Tags.Contains("shared_domain", StringComparison.OrdinalIgnoreCase)? nsAddin.SharedRecordType:nsAddin.PersonalRecordType, c.ContactId,
                new AddressBookField(AddressBookFieldDescriptor.FirstName, c.FirstName),
                new AddressBookField(AddressBookFieldDescriptor.LastName, c.LastName),
                new AddressBookField(NsContactsAddin.HomePhoneDescriptor, c.HomePhone),
                new AddressBookField(NsContactsAddin.CellPhoneDescriptor, c.CellPhone),
                new AddressBookField(NsContactsAddin.WorkPhoneDescriptor, c.WorkPhone),
                new AddressBookField(AddressBookFieldDescriptor.Email, c.Email),
                new AddressBookField(AddressBookFieldDescriptor.Fax, c.Fax)
            );
        }
    }
}
