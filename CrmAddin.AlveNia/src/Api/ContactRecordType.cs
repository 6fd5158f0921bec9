/*
 * Searches the AlveNia contacts API and turns the returned contacts into address book records.
 * When the search carries an id, one contact is fetched by the contact id taken from that id.
 * Otherwise one query is started for each of these: the phone digits, each trimmed name, the names
 * joined together and the email. The queries run concurrently and add their matches to one shared
 * bag. The two dictionaries map between API property names and address book field descriptors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using CrmAddin.AlveNia;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace CrmAddin.AlveNia.Api
{
    internal class ContactRecordType : CrmRecordType
  {
    internal static string SingularName => "Contact";
    internal static string PluralName => SingularName + "s";

    internal static AddressBookFieldDescriptor Phone2 = AddressBookFieldDescriptor.Phone.ButWithName("Phone 2");
    internal static AddressBookFieldDescriptor Phone3 = AddressBookFieldDescriptor.Phone.ButWithName("Phone 3");

    /// <summary>
    /// A contact with id 42 and url u gives Id + "|42|u", so the contact id is always the second
    /// pipe-separated segment.
    /// </summary>
    protected override string IdFormat => Id + "|{0}|{1}";
    public string ApiMethod = "get_contacts";

    public override string GetAbrIdFromJson( JObject json )
    {
      var contactId = (string) json[ IdProperty ];
      var url = (string) json[ "contact_url" ];

      // A contact without an id yields no record id at all, whatever its url.
      if( contactId == null )
      {
        return null;
      }
      //To avoid data conflicts, the Id is a combination of both fields.
      return string.Format( IdFormat, contactId, url );
    }

    public ContactRecordType( ICrmAddin addin ) : base( addin, SingularName, SingularName )
    {
    }

    protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
    {
      { "full_name", AddressBookFieldDescriptor.ContactName },
      { "phonenumber", AddressBookFieldDescriptor.Phone },
      { "phonenumber2", Phone2 },
      { "phonenumber3", Phone3 },
      { "email", AddressBookFieldDescriptor.Email },
      { "address", AddressBookFieldDescriptor.Address },
      { "city", AddressBookFieldDescriptor.City },
      { "zip", AddressBookFieldDescriptor.PostalCode },
      { "state", AddressBookFieldDescriptor.State }
    };

    protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
    {
      { AddressBookFieldDescriptor.ContactName, "name" },
      { AddressBookFieldDescriptor.Phone, "telephone" },
      { AddressBookFieldDescriptor.Email, "email" },
      { AddressBookFieldDescriptor.Notes, "notes" }
    };

    protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>();
    protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = { AddressBookFieldDescriptor.ContactName, AddressBookFieldDescriptor.Phone };

    public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
    {
      var addin = Addin as AlveNiaAddin;

      if (!string.IsNullOrEmpty(searchParameters.Id))
      {
        // Ids without this type's prefix belong to other record types, so they get no results and
        // no API call is made.
        if (!searchParameters.Id.StartsWith(Id + "|", StringComparison.Ordinal))
          return Enumerable.Empty<AddressBookRecord>();
        // Split('|')[1] takes the contact id segment: Id + "|42|u" gives "42".
        var single = await addin.Client.ListAsync(ApiMethod, "id=" + searchParameters.Id.Split('|')[1]).ConfigureAwait(continueOnCapturedContext: false) as JObject;
        var list = single["data"] as JArray;
        // A missing or empty data array means the contact was not found, so nothing is returned.
        if (list != null && list.Count > 0)
        {
          return new[] { GetAddressBookRecordFromJson(list[0] as JObject) as AddressBookRecord };
        }
        return Enumerable.Empty<AddressBookRecord>();
      }

      var tasks = new List<Task>();
      // A concurrent bag is used because every GetResults task adds to it at the same time.
      var results = new ConcurrentBag<AddressBookRecord>();

      if (!string.IsNullOrWhiteSpace(searchParameters.TelephoneNumber?.SearchDigits))
      {
        tasks.Add(GetResults(searchParameters, results, searchParameters.TelephoneNumber?.SearchDigits));
      }

      foreach (var name in searchParameters.Names.SelectNonEmptyAndTrim())
      {
        tasks.Add(GetResults(searchParameters, results, name));
      }

      // This extra query searches for the full name as one string, on top of the per-name queries
      // above.
      if (searchParameters.Names.SelectNonEmptyAndTrim().Any())
      {
        tasks.Add(GetResults(searchParameters, results, string.Join(" ", searchParameters.Names)));
      }

      if (!string.IsNullOrWhiteSpace(searchParameters.EmailAddress))
      {
        tasks.Add(GetResults(searchParameters, results, searchParameters.EmailAddress));
      }

      // With no phone, names or email there are no tasks, so an empty array is returned.
      await Task.WhenAll(tasks).ConfigureAwait(false);
      return results.ToArray();
    }

    internal async Task GetResults(SearchParameters searchParameters, ConcurrentBag<AddressBookRecord> results, string query)
    {
      var addin = Addin as AlveNiaAddin;
      // The query is URL-encoded because names and emails can contain spaces or reserved
      // characters.
      var json = await addin.Client.ListAsync(ApiMethod, $"search={HttpUtility.UrlEncode(query)}").ConfigureAwait(false);

      // A response without a data array is treated as having no contacts.
      foreach (JObject contact in (JArray) json["data"] ?? new JArray())
      {
        var abr = GetAddressBookRecordFromJson(contact);
        
        //The API is super broad in its searching, so actually confirm the result
        if (!abr.MatchesSearchParameters(searchParameters, match: AddressBookRecordExtensions.NameMatchFlags.Contains) ||
          results.FirstOrDefault(x => x.Id == abr.Id) != null)
          continue;

        results.Add(abr);
      }
    }
  }
}
