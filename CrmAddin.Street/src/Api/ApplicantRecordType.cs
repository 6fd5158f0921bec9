/*
 * Shared base for the applicant record types. It maps the name attribute to a contact name. When
 * turning a JSON record into an address book record, it takes the fields the base class produced
 * and adds every telephone number and email address of each entry in the attributes' people array.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Street.Api
{
    internal abstract class ApplicantRecordType : StreetRecordType
    {
        public ApplicantRecordType(ICrmAddin addin, string id, string name) : base(addin, id, name, false)
        {
        }

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>
            {
                  {BasePath + "name", AddressBookFieldDescriptor.ContactName}
            };

        public override AddressBookRecord
            GetAddressBookRecordFromJson(JObject json)
        {
            // The base conversion supplies the record id and the mapped fields. They are copied
            // into a list so the phone and email fields can be appended before a new record is
            // built with the same id.
            var addressBookRecord = base.GetAddressBookRecordFromJson(json);

            var fields = new List<AddressBookField>();
            fields.AddRange(addressBookRecord.Fields);

            // Example: two people, each with one phone and one email, add Phone, Email, Phone,
            // Email after the mapped fields, in people order.
            foreach (var people in json["attributes"]["people"] as JArray)
            {
                foreach (JToken phone in people["telephone_numbers"])
                {
                    fields.Add(new AddressBookField(AddressBookFieldDescriptor.Phone, (string) phone));
                }
                
                foreach (var email in people["email_addresses"])
                {
                    fields.Add(new AddressBookField(AddressBookFieldDescriptor.Email, (string) email));
                }
            }
            
            return new AddressBookRecord(this, addressBookRecord.Id,fields.ToArray());
        }
    }
}
