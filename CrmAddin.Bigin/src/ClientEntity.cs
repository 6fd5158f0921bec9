/*
 * Maps a Bigin contact record to and from an address book record. FromJson builds the typed
 * properties from the API JSON and keeps the whole JObject in Json, so untyped fields survive for
 * later reads and for InsertAsync. The address book constructor fills the typed properties, but
 * puts the company name into Json as a plain string. GetABFields goes the other way and exposes
 * the picture only once the entity has an id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Bigin.Api
{
    /// <summary>
    /// Null-valued properties are left out when this type is serialized, so unset fields are not
    /// sent as nulls.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class ClientEntity : BiginEntity
    {
        public string First_Name { get; set; }
        public string Last_Name { get; set; }
        /// <summary>
        /// A Lookup, so reading the company name goes through its Name. GetABFields gives a null
        /// company name when no lookup is present.
        /// </summary>
        public Lookup Account_Name { get; set; }
        public string Mailing_Street { get; set; }
        public string Mailing_City { get; set; }
        public string Mailing_State { get; set; }
        public string Mailing_Zip { get; set; }
        public string Mailing_Country { get; set; }

        public override IEnumerable<AddressBookField> GetABFields()
        {
            var fields = new List<AddressBookField>
            {
                new AddressBookField(AddressBookFieldDescriptor.FirstName, First_Name),
                new AddressBookField(AddressBookFieldDescriptor.LastName, Last_Name),
                new AddressBookField(AddressBookFieldDescriptor.CompanyName, Account_Name?.Name),
                new AddressBookField(AddressBookFieldDescriptor.Notes, Description),
                new AddressBookField(AddressBookFieldDescriptor.Street, Mailing_Street),
                new AddressBookField(AddressBookFieldDescriptor.City, Mailing_City),
                new AddressBookField(AddressBookFieldDescriptor.State, Mailing_State),
                new AddressBookField(AddressBookFieldDescriptor.PostalCode, Mailing_Zip),
                new AddressBookField(AddressBookFieldDescriptor.Country, Mailing_Country),
            };

            // The Picture field is only added when the entity has a non-empty id, so a record not
            // yet created in the CRM offers no picture.
            if (!string.IsNullOrEmpty(GetId()))
                fields.Add(
                    new AddressBookField(AddressBookFieldDescriptor.Picture, Record_Image)
                );

            return fields;
        }

        internal static ClientEntity FromJson(JObject json)
        {
            var entity = json.ToObject<ClientEntity>();
            // Keeping the source JObject lets InsertAsync and the entity types reach fields that
            // have no typed property here.
            entity.Json = json;
            return entity;
        }

        internal ClientEntity()
        {
        }

        internal ClientEntity(AddressBookRecord record)
        {
            SetId(record.Id);
            First_Name = record.GetValue<string>(AddressBookFieldDescriptor.FirstName);
            Last_Name = record.GetValue<string>(AddressBookFieldDescriptor.LastName);
            // A last name is required; null or empty throws ArgumentException. The check happens
            // before any other field is read.
            if (string.IsNullOrEmpty(Last_Name))
                throw new ArgumentException("A value for 'LastName' is required.");
            // The company goes into Json as a plain string, not into the Lookup property. The
            // Lookup stays null and is skipped on serialization, so InsertAsync sends this string
            // under Account_Name.
            Json["Account_Name"] = record.GetValue<string>(AddressBookFieldDescriptor.CompanyName);
            Description = record.GetValue<string>(AddressBookFieldDescriptor.Notes);
            Mailing_Street = record.GetValue<string>(AddressBookFieldDescriptor.Street);
            Mailing_City = record.GetValue<string>(AddressBookFieldDescriptor.City);
            Mailing_State = record.GetValue<string>(AddressBookFieldDescriptor.State);
            Mailing_Zip = record.GetValue<string>(AddressBookFieldDescriptor.PostalCode);
            Mailing_Country = record.GetValue<string>(AddressBookFieldDescriptor.Country);
        }
    }
}
