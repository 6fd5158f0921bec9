/*
 * Maps a Bigin contact between its API JSON form and the add-in's address book fields. FromJson
 * fills the typed properties from a JObject and keeps that same JObject in Json. The record
 * constructor copies address book values into the properties, and GetABFields reads the properties
 * back out as address book fields.
 */
namespace CrmAddin.Bigin.Api
{
  using Newtonsoft.Json;
  using Newtonsoft.Json.Linq;
  using System;
  using System.Collections.Generic;
  using IXRIRIX.Common;
  using IXRIRIX.Common.CrmAddin;
  using IXRIRIX.Common.Extensions;

  /// <summary>
  /// Properties holding null are skipped when the entity is serialized, so unset fields add no keys
  /// to the output.
  /// </summary>
  [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
  public class BiginContactEntity : BiginEntity
  {
    // ReSharper disable InconsistentNaming
    public string First_Name { get; set; }

    public string Last_Name { get; set; }

    public Lookup Account_Name { get; set; }

    public string Mailing_Street { get; set; }

    public string Mailing_City { get; set; }

    public string Mailing_State { get; set; }

    public string Mailing_Zip { get; set; }

    public string Mailing_Country { get; set; }
    // ReSharper restore InconsistentNaming

    public override IEnumerable<AddressBookField> GetABFields()
    {
      // Company comes from the lookup's name and is null when Account_Name is null; every field is
      // listed even when its value is null.
      var result = new List<AddressBookField>
      {
        new AddressBookField(AddressBookFieldDescriptor.FirstName, First_Name),
        new AddressBookField(AddressBookFieldDescriptor.LastName, Last_Name),
        new AddressBookField(AddressBookFieldDescriptor.CompanyName, Account_Name?.Name),
        new AddressBookField(AddressBookFieldDescriptor.Notes, Description),
        new AddressBookField(AddressBookFieldDescriptor.Street, Mailing_Street),
        new AddressBookField(AddressBookFieldDescriptor.City, Mailing_City),
        new AddressBookField(AddressBookFieldDescriptor.State, Mailing_State),
        new AddressBookField(AddressBookFieldDescriptor.PostalCode, Mailing_Zip),
        new AddressBookField(AddressBookFieldDescriptor.Country, Mailing_Country)
      };

      // Picture is added only when GetId() returns a non-empty id, giving ten fields instead of
      // nine.
      if (!string.IsNullOrEmpty(GetId()))
      {
        result.Add(new AddressBookField(AddressBookFieldDescriptor.Picture, Record_Image));
      }

      return result;
    }

    internal static BiginContactEntity FromJson(JObject json)
    {
      var result = json.ToObject<BiginContactEntity>();
      // Json is the very JObject passed in, so later writes through result.Json also change the
      // caller's object.
      result.Json = json;
      return result;
    }

    internal BiginContactEntity()
    {
    }

    internal BiginContactEntity(AddressBookRecord record)
    {
      SetId(record.Id);

      First_Name = record.GetValue<string>(AddressBookFieldDescriptor.FirstName);
      Last_Name = record.GetValue<string>(AddressBookFieldDescriptor.LastName);
      // A missing or empty last name stops construction with an ArgumentException, after the id
      // and first name have already been set.
      if (string.IsNullOrEmpty(Last_Name))
      {
        throw new ArgumentException("A value for 'LastName' is required.");
      }

      // The company name is written into Json as a plain string under the key Account_Name, while
      // the Account_Name lookup property stays null.
      Json[nameof(Account_Name)] = record.GetValue<string>(AddressBookFieldDescriptor.CompanyName);

      Description = record.GetValue<string>(AddressBookFieldDescriptor.Notes);
      Mailing_Street = record.GetValue<string>(AddressBookFieldDescriptor.Street);
      Mailing_City = record.GetValue<string>(AddressBookFieldDescriptor.City);
      Mailing_State = record.GetValue<string>(AddressBookFieldDescriptor.State);
      Mailing_Zip = record.GetValue<string>(AddressBookFieldDescriptor.PostalCode);
      Mailing_Country = record.GetValue<string>(AddressBookFieldDescriptor.Country);
    }
  }
}
