/*
 * Holds one Bitrix24 company as flat properties named after its REST fields and maps it both ways
 * against an address book record. GetABFields turns the properties into address book fields. It
 * adds one phone or email field per communication entry, or fixed empty slots when a list is null.
 * The record constructor goes the other way, reading the Cell, Work and Home phones and the single
 * email into entries typed MOBILE, WORK, HOME and WORK. Null properties are omitted when the
 * object is serialized.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Bitrix24.Api
{

  [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
  public class CompanysEntity : CrmEntity
  {
    public string TITLE { get; set; }
    public string ADDRESS { get; set; }
    public string ADDRESS_2 { get; set; }
    public string ADDRESS_CITY { get; set; }
    public string ADDRESS_POSTAL_CODE { get; set; }
    public string ADDRESS_REGION { get; set; }
    public string ADDRESS_PROVINCE { get; set; }
    public string ADDRESS_COUNTRY { get; set; }
    public string PHOTO { get; set; }
    public BitrixCommunicationEntity[] PHONE { get; set; }
    public BitrixCommunicationEntity[] EMAIL { get; set; }
    public string COMMENTS { get; set; }

    /// <summary>
    /// Two Bitrix24 fields of one kind are told apart by cloned descriptor names: ADDRESS_2 goes
    /// under Street2 and ADDRESS_REGION under Region. ADDRESS_PROVINCE takes the plain State
    /// descriptor.
    /// </summary>
    public override IEnumerable<AddressBookField> GetABFields() {
      var abFields = new List<AddressBookField>()
      {
        new AddressBookField(AddressBookFieldDescriptor.CompanyName, TITLE),
        new AddressBookField(AddressBookFieldDescriptor.Street, ADDRESS),
        new AddressBookField(AddressBookFieldDescriptor.Street.CloneWithNewName("Street2"), ADDRESS_2),
        new AddressBookField(AddressBookFieldDescriptor.City, ADDRESS_CITY),
        new AddressBookField(AddressBookFieldDescriptor.State.CloneWithNewName("Region"), ADDRESS_REGION),
        new AddressBookField(AddressBookFieldDescriptor.State, ADDRESS_PROVINCE),
        new AddressBookField(AddressBookFieldDescriptor.PostalCode, ADDRESS_POSTAL_CODE),
        new AddressBookField(AddressBookFieldDescriptor.Country, ADDRESS_COUNTRY),
        new AddressBookField(AddressBookFieldDescriptor.Notes, COMMENTS)
      };

      if (PHONE != null)
      {
        // Each entry's VALUE_TYPE becomes the phone field's name, so a WORK entry yields a Phone
        // field named WORK. A null or empty VALUE_TYPE gives an empty name. An empty array adds no
        // phone fields at all.
        abFields.AddRange(PHONE.Select(lv => new AddressBookField(
          AddressBookFieldDescriptor.Phone.CloneWithNewName(!string.IsNullOrEmpty(lv.VALUE_TYPE) ? lv.VALUE_TYPE : ""),
          lv.VALUE)));
      }
      else
      {
        // Only a null PHONE produces these three empty Cell, Work and Home slots.
        abFields.AddRange(new AddressBookField[]
        {
          new AddressBookField(AddressBookFieldDescriptor.Phone.CloneWithNewName("Cell"), ""),
          new AddressBookField(AddressBookFieldDescriptor.Phone.CloneWithNewName("Work"), ""),
          new AddressBookField(AddressBookFieldDescriptor.Phone.CloneWithNewName("Home"), ""),
        });
      }
      if (EMAIL != null)
      {
        abFields.AddRange(EMAIL.Select(lv => new AddressBookField(
          AddressBookFieldDescriptor.Email.CloneWithNewName(!string.IsNullOrEmpty(lv.VALUE_TYPE) ? lv.VALUE_TYPE : ""),
          lv.VALUE)));
      }
      else
      {
        // A null EMAIL yields one empty field with the plain Email descriptor.
        abFields.AddRange(new AddressBookField[]
        {
          new AddressBookField(AddressBookFieldDescriptor.Email, "")
        });
      }
      return abFields;
    }

    internal CompanysEntity()
    {
    }

    internal CompanysEntity(AddressBookRecord record)
    {
      // The record's Id is copied as is, without the Company: prefix that Deserialize in
      // CompanysEntityType adds to ids read from the API.
      SetId(record.Id);

      TITLE = record.GetValue<string>(AddressBookFieldDescriptor.CompanyName);
      COMMENTS = record.GetValue<string>(AddressBookFieldDescriptor.Notes);
      ADDRESS = record.GetValue<string>(AddressBookFieldDescriptor.Street);
      ADDRESS_2 = record.GetValue<string>(AddressBookFieldDescriptor.Street.CloneWithNewName("Street2"));
      ADDRESS_CITY = record.GetValue<string>(AddressBookFieldDescriptor.City);
      ADDRESS_POSTAL_CODE = record.GetValue<string>(AddressBookFieldDescriptor.PostalCode);
      ADDRESS_COUNTRY = record.GetValue<string>(AddressBookFieldDescriptor.Country);
      COMMENTS = record.GetValue<string>(AddressBookFieldDescriptor.Notes);

      var phones = new List<BitrixCommunicationEntity>();
      // Only non-empty Cell, Work and Home values become entries, so PHONE ends up with zero to
      // three items in that order. An all-empty record gives an empty array, not null, and
      // GetABFields then emits no phone fields rather than the empty slots.
      if (!string.IsNullOrEmpty(record.GetValue<string>(AddressBookFieldDescriptor.Phone.CloneWithNewName("Cell"))))
      {
        var phone = new BitrixCommunicationEntity()
        {
          VALUE = record.GetValue<string>(AddressBookFieldDescriptor.Phone.CloneWithNewName("Cell")),
          VALUE_TYPE = "MOBILE",
          TYPE_ID = "PHONE"
        };
        phones.Add(phone);
      }
      if (!string.IsNullOrEmpty(record.GetValue<string>(AddressBookFieldDescriptor.Phone.CloneWithNewName("Work"))))
      {
        var phone = new BitrixCommunicationEntity()
        {
          VALUE = record.GetValue<string>(AddressBookFieldDescriptor.Phone.CloneWithNewName("Work")),
          VALUE_TYPE = "WORK",
          TYPE_ID = "PHONE"
        };
        phones.Add(phone);
      }
      if (!string.IsNullOrEmpty(record.GetValue<string>(AddressBookFieldDescriptor.Phone.CloneWithNewName("Home"))))
      {
        var phone = new BitrixCommunicationEntity()
        {
          VALUE = record.GetValue<string>(AddressBookFieldDescriptor.Phone.CloneWithNewName("Home")),
          VALUE_TYPE = "HOME",
          TYPE_ID = "PHONE"
        };
        phones.Add(phone);
      }
      PHONE = phones.ToArray();

      var emails = new List<BitrixCommunicationEntity>();
      // At most one email is carried, typed WORK, from the plain Email descriptor. An empty value
      // leaves EMAIL as an empty array.
      if (!string.IsNullOrEmpty(record.GetValue<string>(AddressBookFieldDescriptor.Email)))
      {
        var email = new BitrixCommunicationEntity()
        {
          VALUE = record.GetValue<string>(AddressBookFieldDescriptor.Email),
          VALUE_TYPE = "WORK",
          TYPE_ID = "EMAIL"
        };
        emails.Add(email);
      }
      EMAIL = emails.ToArray();
    }
  }
}
