/*
 * Holds one Bitrix24 contact as flat properties named after its REST fields and converts it to and
 * from an address book record. GetABFields maps names, address, photo and notes to address book
 * fields. It expands the phone and email lists into one field per entry, falling back to fixed
 * empty slots when a list is null. The record constructor works in the opposite direction and
 * always produces three phone entries and one email entry, whatever their values. Null properties
 * are left out of the JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Bitrix24.Api {
  [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
  public class ContactsEntity : CrmEntity {
    public string NAME { get; set; }
    public string LAST_NAME { get; set; }
    public string SECOND_NAME { get; set; }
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
    /// Fields of one kind are told apart by cloned descriptor names: SECOND_NAME goes under
    /// SecondName, ADDRESS_2 under Street2 and ADDRESS_REGION under Region. PHOTO becomes the
    /// Picture field as its string value.
    /// </summary>
    public override IEnumerable<AddressBookField> GetABFields() {
      var abFields = new List<AddressBookField>()
      {
        new AddressBookField(AddressBookFieldDescriptor.FirstName, NAME),
        new AddressBookField(AddressBookFieldDescriptor.FirstName.CloneWithNewName("SecondName"), SECOND_NAME),
        new AddressBookField(AddressBookFieldDescriptor.LastName, LAST_NAME),
        new AddressBookField(AddressBookFieldDescriptor.Street, ADDRESS),
        new AddressBookField(AddressBookFieldDescriptor.Street.CloneWithNewName("Street2"), ADDRESS_2),
        new AddressBookField(AddressBookFieldDescriptor.City, ADDRESS_CITY),
        new AddressBookField(AddressBookFieldDescriptor.State.CloneWithNewName("Region"), ADDRESS_REGION),
        new AddressBookField(AddressBookFieldDescriptor.State, ADDRESS_PROVINCE),
        new AddressBookField(AddressBookFieldDescriptor.PostalCode, ADDRESS_POSTAL_CODE),
        new AddressBookField(AddressBookFieldDescriptor.Picture, PHOTO),
        new AddressBookField(AddressBookFieldDescriptor.Notes, COMMENTS)
      };
      if (PHONE != null) {
        // Each entry's VALUE_TYPE names its field, so a MOBILE entry becomes a Phone field named
        // MOBILE. A null or empty VALUE_TYPE gives an empty name. An empty array adds nothing,
        // whereas null takes the fallback below.
        abFields.AddRange(PHONE.Select(lv => new AddressBookField(
          AddressBookFieldDescriptor.Phone.CloneWithNewName(!string.IsNullOrEmpty(lv.VALUE_TYPE) ? lv.VALUE_TYPE : ""),
          lv.VALUE)));
      }
      else {
        // Only a null PHONE produces these empty Cell, Work and Home slots.
        abFields.AddRange(new AddressBookField[]
        {
          new AddressBookField(AddressBookFieldDescriptor.Phone.CloneWithNewName("Cell"), ""),
          new AddressBookField(AddressBookFieldDescriptor.Phone.CloneWithNewName("Work"), ""),
          new AddressBookField(AddressBookFieldDescriptor.Phone.CloneWithNewName("Home"), ""),
        });
      }
      if (EMAIL != null) {
        abFields.AddRange(EMAIL.Select(lv => new AddressBookField(
          AddressBookFieldDescriptor.Email.CloneWithNewName(!string.IsNullOrEmpty(lv.VALUE_TYPE) ? lv.VALUE_TYPE : ""),
          lv.VALUE)));
      }
      else {
        abFields.AddRange(new AddressBookField[]
        {
          new AddressBookField(AddressBookFieldDescriptor.Email, "")
        });
      }
      return abFields;
    }

    internal ContactsEntity() {
    }

    internal ContactsEntity(AddressBookRecord record) {
      // The record's Id is kept as is, with no type prefix added.
      SetId(record.Id);

      NAME = record.GetValue<string>(AddressBookFieldDescriptor.FirstName);
      SECOND_NAME = record.GetValue<string>(AddressBookFieldDescriptor.FirstName.CloneWithNewName("SecondName"));
      LAST_NAME = record.GetValue<string>(AddressBookFieldDescriptor.LastName);
      COMMENTS = record.GetValue<string>(AddressBookFieldDescriptor.Notes);
      ADDRESS = record.GetValue<string>(AddressBookFieldDescriptor.Street);
      ADDRESS_2 = record.GetValue<string>(AddressBookFieldDescriptor.Street.CloneWithNewName("Street2"));
      ADDRESS_CITY = record.GetValue<string>(AddressBookFieldDescriptor.City);
      ADDRESS_POSTAL_CODE = record.GetValue<string>(AddressBookFieldDescriptor.PostalCode);
      ADDRESS_COUNTRY = record.GetValue<string>(AddressBookFieldDescriptor.Country);
      COMMENTS = record.GetValue<string>(AddressBookFieldDescriptor.Notes);
      // Unlike CompanysEntity, every slot is added whether or not it holds a value. PHONE
      // therefore always has three entries in the order MOBILE, WORK, HOME. A null VALUE is
      // dropped only from that entry's JSON, not the entry itself.
      var phones = new List<BitrixCommunicationEntity>();
      var phone = new BitrixCommunicationEntity()
      {
        VALUE = record.GetValue<string>(AddressBookFieldDescriptor.Phone.CloneWithNewName("Cell")),
        VALUE_TYPE = "MOBILE",
        TYPE_ID = "PHONE"
      };
      phones.Add(phone);

      phone = new BitrixCommunicationEntity()
      {
        VALUE = record.GetValue<string>(AddressBookFieldDescriptor.Phone.CloneWithNewName("Work")),
        VALUE_TYPE = "WORK",
        TYPE_ID = "PHONE"
      };
      phones.Add(phone);

      phone = new BitrixCommunicationEntity()
      {
        VALUE = record.GetValue<string>(AddressBookFieldDescriptor.Phone.CloneWithNewName("Home")),
        VALUE_TYPE = "HOME",
        TYPE_ID = "PHONE"
      };
      phones.Add(phone);

      PHONE = phones.ToArray();

      // EMAIL always holds exactly one WORK entry taken from the plain Email field, even when that
      // value is empty.
      var emails = new List<BitrixCommunicationEntity>();
      var email = new BitrixCommunicationEntity()
      {
        VALUE = record.GetValue<string>(AddressBookFieldDescriptor.Email),
        VALUE_TYPE = "WORK",
        TYPE_ID = "EMAIL"
      };
      emails.Add(email);
      EMAIL = emails.ToArray();

    }
  }
}
