/*
 * Maps Zoho Desk contacts to address book records. Two dictionaries translate property names, one
 * for reading and one for writing. The field list is fixed at construction from the organization's
 * contact fields. A search runs one or two concurrent paged queries against contacts/search,
 * depending on whether phone and mobile fields exist. Each hit is rechecked locally and merged by
 * record id. Record ids take the form "contacts|id|webUrl", which the search parses back to an id.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Networking;

namespace CrmAddin.ZohoDesk.Api
{
  class ZohoDeskContactRecordType : CrmRecordType
  {
    /// <summary>
    /// These names are always requested, whatever fields the organization defines.
    /// </summary>
    internal static readonly string[] AlwaysFields = { "modifiedTime", "createdTime", "webUrl", "photoURL" };
    internal static readonly string[] Includes = new[] { "accounts" };
    /// <summary>
    /// The constructor replaces this initial value with the combined list.
    /// </summary>
    internal string[] Fields { get; } = {
      "photoURL",
      "createdTime",
      "modifiedTime" };

    public override bool SupportsShowRecordInEditMode => false;// No web URL for editing UI

    /// <summary>
    /// Keys are property paths read from a contact's JSON. CompanyName is read from
    /// "account.accountName" but written back as "accountId".
    /// </summary>
    protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
    {
      { "title", AddressBookFieldDescriptor.Title },
      { "firstName", AddressBookFieldDescriptor.FirstName },
      { "lastName", AddressBookFieldDescriptor.LastName },
      { "mailingAddress", AddressBookFieldDescriptor.Address },
      { "mailingStreet", AddressBookFieldDescriptor.Street },
      { "mailingCity", AddressBookFieldDescriptor.City },
      { "mailingZip", AddressBookFieldDescriptor.PostalCode },
      { "mailingState", AddressBookFieldDescriptor.State },
      { "mailingCountry", AddressBookFieldDescriptor.Country },
      { "phone", AddressBookFieldDescriptor.Phone },
      { "homephone", HomePhone },
      { "mobile", Mobile },
      { "account.accountName", AddressBookFieldDescriptor.CompanyName },
      { "email", AddressBookFieldDescriptor.Email },
      { "photoURL", AddressBookFieldDescriptor.Picture },
    };

    /// <summary>
    /// Cloning Phone under new names makes Mobile and HomePhone separate dictionary keys.
    /// </summary>
    protected static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName(@"Mobile");
    protected static readonly AddressBookFieldDescriptor HomePhone = AddressBookFieldDescriptor.Phone.CloneWithNewName(@"Home phone");

    // Fields holds the always-fetched fields plus the module's fields (apiName) from organizationFields.
    internal ZohoDeskContactRecordType(ZohoDeskAddin addin, RelatedDataRecordType[] relatedTypes, JObject[] jfields)
      : base(addin, "contacts", "Contact", true, false, relatedTypes)
    {
      // Distinct removes overlaps, such as "photoURL" appearing both in AlwaysFields and among the
      // organization fields.
      Fields = AlwaysFields.Concat(jfields.Select(j => (string) j["apiName"])).Distinct().ToArray();
    }

    protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
    new Dictionary<AddressBookFieldDescriptor, string>
    {
      { AddressBookFieldDescriptor.Title, "title" },
      { AddressBookFieldDescriptor.FirstName, "firstName" },
      { AddressBookFieldDescriptor.LastName, "lastName" },
      { AddressBookFieldDescriptor.Address, "mailingAddress" },
      { AddressBookFieldDescriptor.Street, "mailingStreet" },
      { AddressBookFieldDescriptor.City, "mailingCity" },
      { AddressBookFieldDescriptor.PostalCode, "mailingZip" },
      { AddressBookFieldDescriptor.State, "mailingState" },
      { AddressBookFieldDescriptor.Country, "mailingCountry" },
      { AddressBookFieldDescriptor.Phone, "phone" },
      { HomePhone, "homephone" },
      { Mobile, "mobile" },
      { AddressBookFieldDescriptor.Email, "email" },
      { AddressBookFieldDescriptor.CompanyName, "accountId" },
      { AddressBookFieldDescriptor.Picture, "photoURL" },
    };

    /// <summary>
    /// A record lacking LastName does not meet the required set.
    /// </summary>
    protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = {
      AddressBookFieldDescriptor.LastName,
    };

    public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
    {
      var api = ((ZohoDeskAddin) Addin).Client;
      // The search digits are prefixed with "*"; with no telephone number the value stays null.
      var normalizedTelephoneSearchNumber = searchParameters.TelephoneNumber is null ? null : @"*" + searchParameters.TelephoneNumber.SearchDigits;
      (string phone, string mobile)[] telephoneSearches = {
        (null, null)
      };
      // With both fields, two queries run, one filtering mobile and one filtering phone. With only
      // one field, a single query on it runs. With neither, the number is not sent at all and the
      // single unfiltered search is kept.
      if (!string.IsNullOrEmpty(normalizedTelephoneSearchNumber))
      {
        var phoneSearch = (phone: null as string, mobile: normalizedTelephoneSearchNumber);
        var mobileSearch = (phone: normalizedTelephoneSearchNumber, mobile: null as string);
        if (Fields.Contains("mobile"))
        {
          telephoneSearches = Fields.Contains("phone") ? new[] { phoneSearch, mobileSearch } : new[] { phoneSearch };
        }
        else if (Fields.Contains("phone"))
        {
          telephoneSearches = new[] { mobileSearch };
        }
      }

      // When Id starts with this type's Id followed by "|", the second segment is the contact id,
      // so "X|42|url" gives "42".
      var id = searchParameters.Id?.StartsWith(Id + @"|") ?? false ? searchParameters.Id.Split('|')[1] : null;
      // The searches run in parallel, so a concurrent dictionary is used. GetOrAdd keeps the first
      // record per id, which collapses contacts found by both the phone and the mobile query.
      ConcurrentDictionary<string, AddressBookRecord> results = new ConcurrentDictionary<string, AddressBookRecord>();
      var searchTasks = telephoneSearches.Select(async search =>
      {
        int from = 0;
        // Each search stops after 50 pages of 100.
        while (from < 5000)
        {
          // Email is sent only when the organization has an email field.
          var r = await api.ContactsSearchAsync(id, Fields.Contains("email") ? searchParameters.EmailAddress : null, search.phone, search.mobile, searchParameters.Names, from, 100).ConfigureAwait(false);
          foreach (JObject contact in r.Data)
          {
            var match = GetAddressBookRecordFromJson(contact);
            if (match.MatchesSearchParameters(searchParameters))// While the server does most matching, it's too loose.
            {
              results.GetOrAdd(match.Id, match);
              if (results.Count >= searchParameters.Offset + searchParameters.Count)
              {
                // This leaves only the foreach; the check below ends the paging.
                break;
              }
            }
          }
          from += 100;
          // Stops when the total reported by the server is covered by the pages fetched so far. For
          // example, with Count 150 and from 200, 150 <= 200 stops after the second page.
          if (r.Count <= from) break;
          if (results.Count >= (searchParameters.Offset + searchParameters.Count)) break;
        }
      });
      await Task.WhenAll(searchTasks).ConfigureAwait(false);
      // At most Offset plus Count records are returned, including those before Offset.
      return results.Values.Take(searchParameters.Offset + searchParameters.Count);
    }

    public override string GetAbrIdFromJson(JObject json)
    {
      // For id 42 and webUrl u this gives "contacts|42|u", the form the search splits on "|"; a
      // null json gives null.
      return json != null ? $"contacts|{json["id"]}|{json["webUrl"]}" : null;
    }
  }
}
