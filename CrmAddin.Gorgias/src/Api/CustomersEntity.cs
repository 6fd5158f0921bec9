using System.Collections.Generic;
using Newtonsoft.Json;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Gorgias.Api
{
    // A Gorgias customer as CustomersEntityType reads it: name, e-mail, the phone channel and the default address.
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class CustomersEntity : CrmEntity
    {
        internal static readonly AddressBookFieldDescriptor Street2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Address 2");

        public string email { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string name { get; set; }
        public string phone { get; set; }
        public string zip { get; set; }
        public string city { get; set; }
        public string country { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string province { get; set; }
        public string country_code { get; set; }
        public string country_name { get; set; }
        public string province_code { get; set; }

        public override IEnumerable<AddressBookField> GetABFields() => new[]
        {
            new AddressBookField(AddressBookFieldDescriptor.ContactName, name),
            new AddressBookField(AddressBookFieldDescriptor.FirstName, firstname),
            new AddressBookField(AddressBookFieldDescriptor.LastName, lastname),
            new AddressBookField(AddressBookFieldDescriptor.Email, email),
            new AddressBookField(AddressBookFieldDescriptor.Phone, phone),
            new AddressBookField(AddressBookFieldDescriptor.Street, address1),
            new AddressBookField(Street2, address2),
            new AddressBookField(AddressBookFieldDescriptor.City, city),
            new AddressBookField(AddressBookFieldDescriptor.State, province),
            new AddressBookField(AddressBookFieldDescriptor.PostalCode, zip),
            new AddressBookField(AddressBookFieldDescriptor.Country, country_name ?? country),
        };

        internal CustomersEntity()
        {
        }

        internal CustomersEntity(AddressBookRecord abr)
        {
            SetId(abr.Id);
            name = abr.ContactName;
            firstname = abr.FirstName;
            lastname = abr.LastName;
            email = abr.Email;
            phone = abr.Phone;
            address1 = abr.Street;
            address2 = abr.GetValue<string>(Street2);
            city = abr.City;
            province = abr.State;
            zip = abr.PostalCode;
            country = abr.Country;
        }
    }
}
