using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json;

namespace CrmAddin.ReallySimpleSystems.Api
{
  /// <summary>
  /// An account (a company) as the API reads and writes it; unset fields are not sent.
  /// </summary>
  [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
  public class AccountsEntity : CrmEntity
  {
    public string name { get; set; }
    public string phone { get; set; }
    public string email { get; set; }
    public string address1 { get; set; }
    public string town { get; set; }
    public string postcode { get; set; }
    public string country { get; set; }
    public string ownerID { get; set; }

    public override IEnumerable<AddressBookField> GetABFields() => new[]
    {
      new AddressBookField(AddressBookFieldDescriptor.CompanyName, name),
      new AddressBookField(AddressBookFieldDescriptor.Phone, phone),
      new AddressBookField(AddressBookFieldDescriptor.Email, email),
      new AddressBookField(AddressBookFieldDescriptor.Street, address1),
      new AddressBookField(AddressBookFieldDescriptor.City, town),
      new AddressBookField(AddressBookFieldDescriptor.PostalCode, postcode),
      new AddressBookField(AddressBookFieldDescriptor.Country, country),
    };

    internal static AccountsEntity FromAbr(AddressBookRecord abr) => new AccountsEntity
    {
      name = abr.CompanyName,
      phone = abr.Phone,
      email = abr.Email,
      address1 = abr.Street,
      town = abr.City,
      postcode = abr.PostalCode,
      country = abr.Country,
    };
  }
}
