using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json;

namespace CrmAddin.ReallySimpleSystems.Api
{
  /// <summary>
  /// A contact as the API reads and writes it; unset fields are not sent. AccountName names the account that a new
  /// contact is created with (ReallySimpleSystemsAddin.Save), which the API doesn't take.
  /// </summary>
  [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
  public class ContactsEntity : CrmEntity
  {
    internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.ButWithName("Mobile");

    public string first { get; set; }
    public string last { get; set; }
    public string jobtitle { get; set; }
    public string phone { get; set; }
    public string mobile { get; set; }
    public string email { get; set; }
    public string accountid { get; set; }
    public string AccountName { get; set; }

    public override IEnumerable<AddressBookField> GetABFields() => new[]
    {
      new AddressBookField(AddressBookFieldDescriptor.FirstName, first),
      new AddressBookField(AddressBookFieldDescriptor.LastName, last),
      new AddressBookField(AddressBookFieldDescriptor.JobTitle, jobtitle),
      new AddressBookField(AddressBookFieldDescriptor.CompanyName, AccountName),
      new AddressBookField(AddressBookFieldDescriptor.Phone, phone),
      new AddressBookField(Mobile, mobile),
      new AddressBookField(AddressBookFieldDescriptor.Email, email),
    };

    internal static ContactsEntity FromAbr(AddressBookRecord abr) => new ContactsEntity
    {
      first = abr.FirstName,
      last = abr.LastName,
      jobtitle = abr.JobTitle,
      AccountName = abr.CompanyName,
      phone = abr.GetValue<string>(AddressBookFieldDescriptor.Phone),
      mobile = abr.GetValue<string>(Mobile),
      email = abr.Email,
    };
  }
}
