/*
 * Base for JobAdder person-like record types: it searches the JobAdder client and converts its
 * JSON to address book records and back. Subclasses register field mappings through Map and supply
 * the query parameters and the photo link name. A search either fetches one record by an id made
 * of the type id and the JobAdder id, or runs one to three searches at once that fill a shared
 * result collection, filtering and dropping duplicates as they go. Any exception during a search
 * is logged and gives an empty result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;


namespace CrmAddin.JobAdder.Api
{
  abstract class JobAdderRecordType : CrmRecordType
  {
    /// <summary>
    /// Mobile and office phone fields reuse the phone descriptor under their own display names.
    /// </summary>
    internal static AddressBookFieldDescriptor
    Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");

    internal static AddressBookFieldDescriptor
    OfficePhone = AddressBookFieldDescriptor.Phone.CloneWithNewName("Office Phone");

    /// <summary>
    /// Key looked up under the record's links, and also the last segment of the picture path built
    /// in GetFieldValue.
    /// </summary>
    internal abstract string PhotoName
    {
      get;
    }
    
    public override bool SupportsCreatePhoneActivityAndShow => false;
    protected override bool IncludeDynamicFieldsInEmptyRecord => false;

    public JobAdderRecordType(ICrmAddin addin, string id, string name, bool canCreate, RelatedDataRecordType[] relatedDataRecordTypes) :
      base(addin, id, name, canCreate, false, relatedDataRecordTypes, false)
    { }

    // Fills the property maps; a null write property leaves the field read-only.
    protected void Map(string property, AddressBookFieldDescriptor descriptor, string writeProperty = "")
    {
      // The read map is always filled; with the default empty write property the same name is used
      // for writing, so Map("email", d) maps both ways.
      PropertyToDescriptorMap[property] = descriptor;
      if (writeProperty != null)
        DescriptorToPropertyMap[descriptor] = writeProperty == "" ? property : writeProperty;
    }


    /// <summary>
    /// Record ids are the type id, a slash and the JobAdder id; with Id "X", record 42 is "X/42".
    /// </summary>
    protected override string IdFormat => Id + "/{0}";


    public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
    {
      try
      {
        var addin = (JobAdderAddin)Addin;
        if (!string.IsNullOrEmpty(searchParameters.Id))
        {
          // An id of another record type returns nothing; for "X/42" the part after the slash, 42,
          // is fetched directly.
          if (!searchParameters.Id.StartsWith(Id + "/", StringComparison.Ordinal))
            return Enumerable.Empty<AddressBookRecord>();
          var json = await addin.Client.GetAsync(Id, searchParameters.Id.Split('/')[1]).ConfigureAwait(false);
          var abr = GetAddressBookRecordFromJson(json);
          return new[] { abr };
        }

        var searches = new List<Task>();
        var results = new BlockingCollection<AddressBookRecord>();

        var q = GetQueryParameters(searchParameters);
        // With no query parameters there is nothing to search on, so the empty collection is
        // returned without any call.
        if (q.Count == 0)
          return results;

        // A phone query runs three searches, one per number format (search digits, E.164, dial
        // string), all filling the same collection; a record found by more than one is kept once.
        if (q.ContainsKey("Phone"))
        {
          q["Phone"] = searchParameters.TelephoneNumber?.SearchDigits;
          searches.Add(GetResults(searchParameters, results, q));
          q["Phone"] = searchParameters.TelephoneNumber?.E164;
          searches.Add(GetResults(searchParameters, results, q));
          q["Phone"] = searchParameters.TelephoneNumber?.DialString;
          searches.Add(GetResults(searchParameters, results, q));
        }
        else
        {
          searches.Add(GetResults(searchParameters, results, q));
        }

        // If any search fails, the exception reaches the catch below and the whole search returns
        // empty, dropping results already collected.
        await Task.WhenAll(searches).ConfigureAwait(false);

        return results.ToArray();
      }
      catch (Exception e)
      {
        Logger.Exception(e);
        return Enumerable.Empty<AddressBookRecord>();
      }
    }

    protected abstract NameValueCollection GetQueryParameters(SearchParameters searchParameters);

    internal async Task GetResults(SearchParameters searchParameters, BlockingCollection<AddressBookRecord> results, NameValueCollection q)
    {
      var resultData = await ((JobAdderAddin)Addin).Client.SearchAsync(Id, q).ConfigureAwait(false);
      
      // Each entry of the response's items array is converted, then skipped unless it matches the
      // search parameters.
      foreach (var item in resultData["items"].Cast<JObject>())
      {
        var abr = GetAddressBookRecordFromJson(item);

        if (!abr.MatchesSearchParameters(searchParameters)) continue;
        // This skips a record that an earlier phone-format search already added, so each person
        // appears once (the searches run at once: the check and the add go together).
        lock (results)
        {
          if (results.FirstOrDefault(x => x.Id == abr.Id) != null) continue;

          results.Add(abr);
        }
      }
    }


    public override object GetFieldValue(AddressBookFieldDescriptor descriptor, string property, JObject json)
    {
      // The street comes as an array of lines joined with a comma and space, so ["1 High St",
      // "Unit 2"] gives "1 High St, Unit 2".
      if (descriptor == AddressBookFieldDescriptor.Street)
      {
        var addressStreets = json["address"]?["street"];
          return addressStreets == null ? null : string.Join(", ", addressStreets);
      }
      // A picture is given only when links has an entry under PhotoName; the value is a path of
      // type id, the property's value and PhotoName, such as "X/42/" followed by PhotoName.
      if (descriptor == AddressBookFieldDescriptor.Picture)
      {
        return json["links"][PhotoName] == null
          ? null
          : $"{Id}/{json[property]}/{PhotoName}";
      }
      return base.GetFieldValue(descriptor, property, json);
    }


    public override JObject GetJsonFromAddressBookRecord(AddressBookRecord abr)
    {
      var json = base.GetJsonFromAddressBookRecord(abr);
      // Writing reverses the read: the street value is put back inside an array, as the address
      // JSON holds it; records without an address are returned unchanged.
      if (json["address"] != null)
        json["address"]["street"] = new JArray(json["address"]["street"]);
      return json;
    }
  }
}
