using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json;

namespace CrmAddin.VinSolutions.Api
{
    public class ContactEntity : CrmEntity
    {
        internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Cell");
        internal static readonly AddressBookFieldDescriptor Home = AddressBookFieldDescriptor.Phone.CloneWithNewName("Home");

        public string DealerId { get; set; }
        public string UserId { get; set; }
        public ContactInformation ContactInformation { get; set; } = new ContactInformation();

        public override IEnumerable<AddressBookField> GetABFields()
        {
            var info = ContactInformation ?? new ContactInformation();
            var fields = new List<AddressBookField>
            {
                new AddressBookField(AddressBookFieldDescriptor.ContactName, string.Join(" ", new[] { info.FirstName, info.MiddleName, info.LastName }.Where(n => !string.IsNullOrEmpty(n)))),
                new AddressBookField(AddressBookFieldDescriptor.FirstName, info.FirstName),
                new AddressBookField(AddressBookFieldDescriptor.LastName, info.LastName),
            };
            fields.AddRange((info.Phones ?? new ContactPhone[0]).Select(p => new AddressBookField(PhoneDescriptor(p.PhoneType), p.Number)));
            fields.AddRange((info.Emails ?? new ContactEmail[0]).Select(e => new AddressBookField(AddressBookFieldDescriptor.Email, e.EmailAddress)));
            var address = info.Addresses?.FirstOrDefault();
            if (address != null)
            {
                fields.Add(new AddressBookField(AddressBookFieldDescriptor.Street, address.StreetAddress));
                fields.Add(new AddressBookField(AddressBookFieldDescriptor.City, address.City));
                fields.Add(new AddressBookField(AddressBookFieldDescriptor.State, address.State));
                fields.Add(new AddressBookField(AddressBookFieldDescriptor.PostalCode, address.PostalCode));
            }
            return fields;
        }

        internal static AddressBookFieldDescriptor PhoneDescriptor(string phoneType) =>
            phoneType == "Cell" ? Mobile : phoneType == "Home" ? Home : AddressBookFieldDescriptor.Phone;
    }
}
