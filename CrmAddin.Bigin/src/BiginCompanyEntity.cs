/*
 * Maps a Bigin company (Accounts) record to and from the add-in's address-book model. FromJson
 * builds a company from its API JSON by property name and keeps the raw object. GetABFields turns
 * the name, notes, billing address and website into address-book fields, and the record
 * constructor copies the same fields back. The picture is sent out only when the entity has an id,
 * and the record constructor never reads it back.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Bigin.Api
{
    public class BiginCompanyEntity : BiginEntity
    {
        public string Account_Name { get; set; }
        [CanBeNull]
        public string Billing_Street { get; set; }
        [CanBeNull]
        public string Billing_City { get; set; }
        [CanBeNull]
        public string Billing_State { get; set; }
        [CanBeNull]
        public string Billing_Zip { get; set; }
        [CanBeNull]
        public string Billing_Country { get; set; }
        [CanBeNull]
        public string Website { get; set; }

        /// <summary>
        /// Each field is added whatever its value, even an empty one; only the picture depends on a
        /// condition.
        /// </summary>
        public override IEnumerable<AddressBookField> GetABFields()
        {
            // Describe (to the Address Book Add-In) the company fields that make up a saved contact.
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

            // An entity without an id gets no Picture field, so its Record_Image is not passed on.
            if (!string.IsNullOrEmpty(GetId()))
            {
                fields.Add(new AddressBookField(AddressBookFieldDescriptor.Picture, Record_Image));
            }
            return fields;
        }

        internal static BiginCompanyEntity FromJson(JObject json)
        {
            // Json.NET fills the properties whose names match JSON keys such as "Account_Name".
            // The whole JObject is kept, so keys without a property, like the email and phone
            // fields, stay reachable.
            var ce = json.ToObject<BiginCompanyEntity>();
            ce.Json = json;
            return ce;
        }
        internal BiginCompanyEntity() { }
        internal BiginCompanyEntity(AddressBookRecord record)
        {
            // Mirrors GetABFields by putting each address-book value into the property with the
            // same meaning. Record_Image is left unset.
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
