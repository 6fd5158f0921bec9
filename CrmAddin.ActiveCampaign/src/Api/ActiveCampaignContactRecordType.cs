/*
 * Describes the contact record type, mapping the API's contact fields to address book fields with
 * last name required, and searches contacts page by page. SearchAsync builds one search term,
 * filters each returned record again with MatchesSearchParameters and applies the caller's offset
 * to matches only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Linq;

namespace CrmAddin.ActiveCampaign.Api
{
  internal class ActiveCampaignContactRecordType : CrmRecordType
  {
    private readonly ActiveCampaignApiClient _client;

    internal static new string SingularName => @"Contact";
    internal static new string PluralName => SingularName + @"s";


    protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
    {
      {@"firstName", AddressBookFieldDescriptor.FirstName },
      {@"lastName", AddressBookFieldDescriptor.LastName },
      {@"orgname", AddressBookFieldDescriptor.CompanyName },
      {@"email", AddressBookFieldDescriptor.Email },
      {@"phone", AddressBookFieldDescriptor.Phone },
    };

    protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
    {
      {AddressBookFieldDescriptor.FirstName, @"firstName" },
      {AddressBookFieldDescriptor.LastName, @"lastName" },
      {AddressBookFieldDescriptor.CompanyName, @"orgname" },
      {AddressBookFieldDescriptor.Email, @"email" },
      {AddressBookFieldDescriptor.Phone, @"phone" },
    };

    protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>();
    protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[] { AddressBookFieldDescriptor.LastName };

      public ActiveCampaignContactRecordType(ActiveCampaignAddin addin) : base(addin: addin, id: SingularName, name: SingularName)
    {
      // Reads Client at construction, so the add-in must have built its client first.
      _client = addin.Client;
    }

    public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
    {
      string[] ids = null;
      if (!string.IsNullOrEmpty(searchParameters.Id))
      {
        ids = new[] { searchParameters.Id };
      }
      // Only one term is sent: a name replaces a phone number, which replaces an email address.
      string searchTerm = null;
      if(!string.IsNullOrEmpty(searchParameters.EmailAddress))
      {
        searchTerm = $@"%{searchParameters.EmailAddress}%";
      }
      if(!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits))
      {
        // Digits are joined by wildcards, so 123 becomes %1%2%3 with no trailing wildcard.
        searchTerm = $@"%{string.Join(@"%", searchParameters.TelephoneNumber.SearchDigits.Select(ch => ch))}";
      }
      var name = string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim());
      if (!string.IsNullOrEmpty(name))
      {
        searchTerm = $@"%{name}%";
      }
      var limit = searchParameters.Count;
      var offset = 0;

      // Counts matching records passed over to honour the caller's Offset; for Offset 2 the first
      // two matches are skipped and the third onward kept.
      var skipped = 0;
      var retrieved = 0;
      var results = new List<AddressBookRecord>();
      while(results.Count < searchParameters.Count)
      { 
        var response = await _client.GetContactsAsync(contactIds: ids, search: searchTerm, limit: limit, offset: offset).ConfigureAwait(false);
        // Raw rows, matched or not, compared with the reported total to tell when the server has
        // no more.
        retrieved += response.Contacts.Length;
        foreach (var row in response.Contacts)
        {
          var rec = GetAddressBookRecordFromJson(row);
          if (rec.MatchesSearchParameters(searchParameters))
          {
            if (skipped == searchParameters.Offset)
            {
              results.Add(rec);
            }
            else
            {
              ++skipped;
            }
          }
        }
        if(response.Meta.Total <= retrieved)
        {
          break;
        }
        if(results.Count < searchParameters.Count)
        {
          // The client clamps this to its maximum of 100, so later pages hold at most 100 rows.
          limit = 200; // API appears to random select 'limit'.  use 200.
          // Offset advances by the rows actually returned, not by the requested limit.
          offset += response.Contacts.Length;
        }
      }
      return results;
    }
  }
}
