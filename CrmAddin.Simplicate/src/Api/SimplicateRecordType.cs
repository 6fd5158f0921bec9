/*
 * Shared search and identity logic for Simplicate address-book record types. SearchAsync either
 * fetches one record by a serialized SimplicateId or builds OR-ed query filters from the first
 * non-empty search criterion. It then pages through list results, reshapes each item with the
 * overridable GetAbr and keeps those that pass the local match. GetAbrIdFromJson produces the JSON
 * id that the id search later parses, and subclasses supply the property maps behind both
 * requested fields and filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Simplicate.Api
{
  internal abstract class SimplicateRecordType : CrmRecordType
  {
    internal static readonly string[] IdOnly = new[] { "id" };

    /// <summary>
    /// Extra descriptors, each cloned from a standard descriptor under a new display name, so
    /// subclass maps can hold several fields of one kind, such as three emails.
    /// </summary>
    internal static readonly AddressBookFieldDescriptor Street_2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 2");

    internal static readonly AddressBookFieldDescriptor Work_Email = AddressBookFieldDescriptor.Email.CloneWithNewName("Work Email");
    internal static readonly AddressBookFieldDescriptor Work_Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Work Mobile");
    internal static readonly AddressBookFieldDescriptor Work_Phone = AddressBookFieldDescriptor.Phone.CloneWithNewName("Work Phone");
    internal static readonly AddressBookFieldDescriptor Twitter = AddressBookFieldDescriptor.Website.CloneWithNewName("Twitter");
    internal static readonly AddressBookFieldDescriptor LinkedIn = AddressBookFieldDescriptor.Website.CloneWithNewName("LinkedIn");
    internal static readonly AddressBookFieldDescriptor Facebook = AddressBookFieldDescriptor.Website.CloneWithNewName("Facebook");
    internal static readonly AddressBookFieldDescriptor Email2 = AddressBookFieldDescriptor.Email.CloneWithNewName("Email 2");
    internal static readonly AddressBookFieldDescriptor Email3 = AddressBookFieldDescriptor.Email.CloneWithNewName("Email 3");
    internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");
    internal static readonly AddressBookFieldDescriptor MiddleName = AddressBookFieldDescriptor.FirstName.CloneWithNewName("Middle name");
    internal static readonly AddressBookFieldDescriptor UpdateDate = AddressBookFieldDescriptor.Notes.CloneWithNewName("Updated");
    internal static readonly AddressBookFieldDescriptor FileAsFirstSpaceLast = AddressBookFieldDescriptor.ContactName.CloneWithNewName("Full name");
    internal static readonly AddressBookFieldDescriptor FileAsFirstCommaLast = AddressBookFieldDescriptor.ContactName.CloneWithNewName("File as");

    /// <summary>
    /// Passed to MatchesSearchParameters so that listed records are also checked locally, by the
    /// name parts these flags select.
    /// </summary>
    protected readonly AddressBookRecordExtensions.NameMatchFlags _nameMatchFlags;

    /// <summary>
    /// Every mapped property key, templates included, plus the common fields is requested from the
    /// API.
    /// </summary>
    internal virtual IEnumerable<string> Fields => PropertyToDescriptorMap.Keys.Concat(CommonFields);
    private static readonly string[] CommonFields = new[] { "simplicate_url", "id", "updated_at", "created_at" };
    internal string Module { get; }

    protected SimplicateRecordType(SimplicateAddin addin, string module, string resource, string name, bool canCreate = true, RelatedDataRecordType[] relatedDataRecordTypes = null, AddressBookRecordExtensions.NameMatchFlags nameMatchFlags = AddressBookRecordExtensions.NameMatchFlags.All)
        : base(addin, resource, name, canCreate, false, relatedDataRecordTypes, false)
    {
      Module = module;
      _nameMatchFlags = nameMatchFlags;
    }

    public override Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters) => SearchAsync(searchParameters, new HashSet<string>());

    /// <summary>
    /// Ids in excludePersonIds are skipped only when this type's Id is "person"; the
    /// single-argument overload passes an empty set.
    /// </summary>
    public async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters, HashSet<string> excludePersonIds)
    {
      var results = new List<AddressBookRecord>();
      var simplicate = ((SimplicateAddin)Addin).Client;

      // An id search returns at once with zero or one record and ignores every other criterion. An
      // id of another record type yields an empty list.
      if (!string.IsNullOrEmpty(searchParameters.Id))
      {
        SimplicateId id = JsonConvert.DeserializeObject<SimplicateId>(searchParameters.Id);
        if (Id == id.Type)
        {
          var jsonRecord = await simplicate.GetRecordAsync(Module, Id, id.Id, Fields).ConfigureAwait(false);
          if (jsonRecord != null)
          {
            results.Add(GetAddressBookRecordFromJson(jsonRecord));
          }
        }
        return results;
      }

      var filters = GetFilters(searchParameters);
      // With no usable criterion nothing is listed at all, rather than the whole resource being
      // fetched.
      if (filters.Length == 0)
      {
        return results;
      }

      var start = 0;
      // Pages of SimplicateSettings.MaxLimit are fetched until Offset plus Count matches are
      // collected or the total is reached. For example, with Offset 0, Count 10, limit 100, a
      // total of 250 and 4 hits on page one, start moves to 100 and another page is fetched.
      // Offset is not applied here, so more than Count records can be returned.
      while (results.Count < (searchParameters.Offset + searchParameters.Count))
      {
        var response = await simplicate.ListRecordsAsync(Module, Id, start, SimplicateSettings.MaxLimit, Fields, null, filters).ConfigureAwait(false);
        foreach (var json in response.Data)
        {
          if ((Id != "person") || !excludePersonIds.Contains((string)json["id"]))
          {
            var abr = GetAbr(json, searchParameters);
            if (abr.MatchesSearchParameters(searchParameters, _nameMatchFlags))
            {
              results.Add(abr);
            }
          }
        }

        start += response.Data.Length;
        // Stops once the running position reaches the total count reported in the response
        // metadata.
        if (response.Metadata.Count <= start)
        {
          break;
        }
      }

      return results;
    }

    protected virtual KeyValuePair<string, string>[] GetFilters(SearchParameters searchParameters)
    {
      // Only the first non-empty criterion is used, in the order email, phone, names, places,
      // others. The shared counter makes the first key "q[prop]" and the rest "q[or][prop]", and
      // ToArray enumerates the query once, so numbering starts fresh on each call.
      int count = 0;
      if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
      {
        return PropertyToDescriptorMap.Where(kvp => kvp.Value.FieldType == FieldType.Email).Select(kvp => new KeyValuePair<string, string>($"{(count++ == 0 ? "q" : "q[or]")}[{kvp.Key}]", searchParameters.EmailAddress)).ToArray();
      }
      else if (!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits))
      {
        // Every digit is surrounded by asterisks, e.g. search digits "0612" become "*0*6*1*2*".
        var tel = $"*{string.Join("*", searchParameters.TelephoneNumber.SearchDigits.Select(ch => ch))}*";
        return PropertyToDescriptorMap.Where(kvp => kvp.Value.FieldType == FieldType.Phone).Select(kvp => new KeyValuePair<string, string>($"{(count++ == 0 ? "q" : "q[or]")}[{kvp.Key}]", tel)).ToArray();
      }
      else if (searchParameters.Names?.Any(n => !string.IsNullOrWhiteSpace(n)) == true)
      {
        // Names from SelectNonEmptyAndTrim are joined with single spaces inside asterisks, e.g.
        // "Jan" and "de Vries" give "*Jan de Vries*", and are matched against name fields.
        var name = $"*{string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim())}*";
        return PropertyToDescriptorMap.Where(kvp => Helpers.NameFwkns.Contains(kvp.Value.WellKnownName)).Select(kvp => new KeyValuePair<string, string>($"{(count++ == 0 ? "q" : "q[or]")}[{kvp.Key}]", name)).ToArray();
      }
      else if (searchParameters.Places?.Any(p => !string.IsNullOrWhiteSpace(p)) == true)
      {
        var place = $"*{string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim())}*";
        return PropertyToDescriptorMap.Where(kvp => Helpers.AddressFwkns.Contains(kvp.Value.WellKnownName)).Select(kvp => new KeyValuePair<string, string>($"{(count++ == 0 ? "q" : "q[or]")}[{kvp.Key}]", place)).ToArray();
      }
      else if (searchParameters.Others?.Any(w => !string.IsNullOrWhiteSpace(w)) == true)
      {
        var word = $"*{string.Join(" ", searchParameters.Others.SelectNonEmptyAndTrim())}*";
        // Free words only search custom-type fields.
        return PropertyToDescriptorMap.Where(kvp => kvp.Value.WellKnownName == FieldWellKnownName.Custom).Select(kvp => new KeyValuePair<string, string>($"{(count++ == 0 ? "q" : "q[or]")}[{kvp.Key}]", word)).ToArray();
      }
      return Array.Empty<KeyValuePair<string, string>>();
    }

    /// <summary>
    /// Hook for subclasses to reshape the raw JSON before conversion. The person type uses it to
    /// collapse linked organizations to one.
    /// </summary>
    internal virtual AddressBookRecord GetAbr(JObject json, SearchParameters searchParameters = null)
    {
      return GetAddressBookRecordFromJson(json);
    }

    public override string GetAbrIdFromJson(JObject json)
    {
      // Without an id there is no record identity, so null is returned.
      var addressBookRecordId = (string)json?.SelectToken("id");
      if (addressBookRecordId == null)
      {
        return null;
      }
      var url = (string)json.SelectToken("simplicate_url");
      // The id is a JSON-serialized SimplicateId whose Type is this record type's Id, the value
      // SearchAsync compares before fetching.
      return JsonConvert.SerializeObject(
        new SimplicateId
        {
          Url = url,
          Id = addressBookRecordId,
          Type = Id,
        });
    }
  }

  /// <summary>
  /// Identity passed around as JSON: API id, web URL and record type. EmployeePersonId is not set
  /// by the code here.
  /// </summary>
  public class SimplicateId
  {
    public string Id { get; set; }
    public string Url { get; set; }
    public string Type { get; set; }
    public string EmployeePersonId { get; set; }
  }

}
