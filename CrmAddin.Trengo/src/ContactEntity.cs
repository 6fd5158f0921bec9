using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json;

namespace CrmAddin.Trengo
{
    // A Trengo contact as the API gives it (contacts, notes); its id becomes the record id.
    public class ContactEntity : CrmEntity
    {
        public int Id { get => int.TryParse(GetId(), out var id) ? id : 0; set => SetId(value.ToString()); }
        public string Name { get; set; }
        [JsonProperty("full_name")]
        public string FullName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }

        public override IEnumerable<AddressBookField> GetABFields() => new[]
        {
            new AddressBookField(AddressBookFieldDescriptor.ContactName, FullName ?? Name),
            new AddressBookField(AddressBookFieldDescriptor.Email, Email),
            new AddressBookField(AddressBookFieldDescriptor.Phone, Phone)
        };
    }
}
