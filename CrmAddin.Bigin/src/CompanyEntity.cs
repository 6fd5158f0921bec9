/*
 * Maps a Bigin account record to and from an address book record. FromJson keeps the source
 * JObject in Json alongside the typed properties. The address book constructor copies the company
 * name, notes, billing address and website into typed properties. GetABFields maps them back and
 * adds the picture only for an entity with an id. Unlike a client, the company name here is a
 * plain string and no field is required.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Bigin.Api
{
    public class CompanyEntity : BiginEntity
    {
        public string Account_Name { get; set; }
        public string Billing_Street { get; set; }
        public string Billing_City { get; set; }
        public string Billing_State { get; set; }
        public string Billing_Zip { get; set; }
        public string Billing_Country { get; set; }
        public string Website { get; set; }

        public override IEnumerable<AddressBookField> GetABFields()
        {
            var fields = new List<AddressBookField>
            {
                new AddressBookField(AddressBookFieldDescriptor.CompanyName, Account_Name),
                new AddressBookField(AddressBookFieldDescriptor.Notes, Description),
                new AddressBookField(AddressBookFieldDescriptor.Street, Billing_Street),
                new AddressBookField(AddressBookFieldDescriptor.City, Billing_City),
                new AddressBookField(AddressBookFieldDescriptor.State, Billing_State),
                new AddressBookField(AddressBookFieldDescriptor.PostalCode, Billing_Zip),
                new AddressBookField(AddressBookFieldDescriptor.Country, Billing_Country),
                new AddressBookField(AddressBookFieldDescriptor.Website, Website),
            };

            // Picture is only offered when GetId is non-empty, that is, for an entity that already
            // has an id.
            if (!string.IsNullOrEmpty(GetId()))
                fields.Add(
                    new AddressBookField(AddressBookFieldDescriptor.Picture, Record_Image)
                );

            return fields;
        }

        internal static CompanyEntity FromJson(JObject json)
        {
            // Json holds the full source object so untyped fields such as emails and phones stay
            // available.
            var entity = json.ToObject<CompanyEntity>();
            entity.Json = json;
            return entity;
        }

        internal CompanyEntity()
        {
        }

        internal CompanyEntity(AddressBookRecord record)
        {
            // No field is checked here, so a record with every value empty still produces an
            // entity.
            SetId(record.Id);
            Account_Name = record.GetValue<string>(AddressBookFieldDescriptor.CompanyName);
            Description = record.GetValue<string>(AddressBookFieldDescriptor.Notes);
            Billing_Street = record.GetValue<string>(AddressBookFieldDescriptor.Street);
            Billing_City = record.GetValue<string>(AddressBookFieldDescriptor.City);
            Billing_State = record.GetValue<string>(AddressBookFieldDescriptor.State);
            Billing_Zip = record.GetValue<string>(AddressBookFieldDescriptor.PostalCode);
            Billing_Country = record.GetValue<string>(AddressBookFieldDescriptor.Country);
            Website = record.GetValue<string>(AddressBookFieldDescriptor.Website);
        }
    }
}
