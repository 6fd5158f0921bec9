/*
 * Searches and lists TempWorks records of one origin type through the addin's REST client and
 * turns each returned row into an AddressBookRecord. LookupFields must run before SearchAsync: it
 * asks the API for the column list and rewrites PropertyToGuidMap so that each property name
 * points to a column id. It also collects the ContactMethodDigits column ids. SearchAsync builds
 * its filter rules from the phone, name and email inputs using those ids, posts them, and maps
 * each result row from column ids back to property names. A Forbidden response is logged and
 * yields true or an empty result; any other HTTP error is rethrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.TempWorks.Api
{
  abstract class TempWorksRecordType : CrmRecordType
  {
    /// <summary>
    /// Records can be shown and can receive phone activities, but they cannot be opened in edit
    /// mode or have an activity created and then edited.
    /// </summary>
    public override bool SupportsShowRecord => true;

    public override bool SupportsShowRecordInEditMode => false;

    public override bool SupportsCreatePhoneActivity => true;

    public override bool SupportsCreatePhoneActivityAndShow => true;

    public override bool SupportsCreatePhoneActivityAndEdit => false;
    /// <summary>
    /// Used in log messages, and by ListAsync as the relative path it lists from.
    /// </summary>
    protected abstract string EntityApiEndPoint { get; }

    /// <summary>
    /// Used as the column-lookup id and as the search path suffix; a value of -1 makes SearchAsync
    /// throw.
    /// </summary>
    protected abstract int originTypeId { get; }

    public async Task<bool> LookupFields()
    {
      // The new map is built separately and swapped in at the end, so a failure partway through
      // leaves the old map in place.
      var newMap = new Dictionary<string, string>();
      var addin = Addin as TempWorksAddin;

      try
      {
        var result = await addin.Client.GetColumns(originTypeId).ConfigureAwait(false);
        var data = (JArray)result["data"] ?? new JArray();
        var total = result["totalCount"];
        foreach (JObject dataElement in data)
        {

          var columnName = (string)dataElement["columnName"];
          var id = (string)dataElement["columnId"];
          // When this runs, the map's values must hold API column names; a column is kept only
          // when its name appears as a value there, and then it is stored under that value's
          // property name.
          var key = PropertyToGuidMap.FirstOrDefault(x => x.Value == columnName).Key;
          if (key != null)
          {
            newMap.Add(key, id);
          }

          if (columnName == "ContactMethodDigits")
          {
            // Gathered whether or not the column is mapped; this list is never cleared here, so
            // repeated calls append to it.
            ContactMethodDigitsGuids.Add(id);
          }
        }

        // A count mismatch means some mapped properties had no matching column; they are dropped
        // from the new map.
        if (newMap.Count != PropertyToGuidMap.Count)
        {
          Logger.Error($"Failed to lookup some {EntityApiEndPoint} columns.");
        }

        //Set the map even if we didn't find all of them
        PropertyToGuidMap = newMap;
      }
      catch (HttpResponseException ex)
      {
        if (ex.StatusCode == HttpStatusCode.Forbidden)
        {
          Logger.Error($"Failed to lookup {EntityApiEndPoint} columns. {ex.Message}");
          // A forbidden lookup still reports success and leaves PropertyToGuidMap unchanged.
          return true;
        }

        throw;
      }

      return true;
    }

    /// <summary>
    /// Filled by LookupFields and used as the phone fields when the search method is
    /// AdvancedCustomField.
    /// </summary>
    protected virtual List<string> ContactMethodDigitsGuids { get; } = new List<string>();

    /// <summary>
    /// Subclasses seed this with property name to column name pairs; after LookupFields it holds
    /// property name to column id, and SearchAsync reads it in that form.
    /// </summary>
    public virtual Dictionary<string, string> PropertyToGuidMap { get; set; } = new Dictionary<string, string>();

    /// <summary>
    /// The base map covers only contactName, so the phone, name and email branches of SearchAsync
    /// find fields only when a subclass maps those descriptors.
    /// </summary>
    protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
    {
      ["contactName"] = AddressBookFieldDescriptor.ContactName
    };

    protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
    {
      [AddressBookFieldDescriptor.ContactName] = "contactName"
    };
    
    protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
    {
      AddressBookFieldDescriptor.ContactName
    };

    /// <summary>
    /// A copy of the Phone descriptor named "Cell"; SearchAsync searches it alongside Phone.
    /// </summary>
    internal static readonly AddressBookFieldDescriptor CellPhone = AddressBookFieldDescriptor.Phone.CloneWithNewName("Cell");

    public TempWorksRecordType(ICrmAddin addin, string id, string name, bool canCreate) : base(addin, id, name, canCreate, false, null, false)
    {
    }

    /// <summary>
    /// Builds a single search rule for one column and one value, with the fixed code 5 in t0.
    /// </summary>
    private object GetRule(string fieldGuid, string value) => new { t1 = fieldGuid, t0 = 5, t2 = new string[] { value } };

    /// <summary>
    /// Does an advanced search using a more optimized method
    /// </summary>
    /// <param name="searchParameters"></param>
    /// <returns></returns>
    public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
    {
      // A subclass with no origin type id cannot be searched at all.
      if (originTypeId == -1)
      {
        throw new Exception($"Cannot search via {EntityApiEndPoint} not implimented yet");
      }
      var addin = Addin as TempWorksAddin;
      var results = new List<AddressBookRecord>();
      try
      {
        var rules = new List<object>();
        var ruleStart = new List<object>();

        // If TelephoneNumber is null, the lifted comparison is false and this branch is skipped.
        if (searchParameters.TelephoneNumber?.SearchDigits.Length > 0)
        {
          var telephoneFields = new List<string>();
          //Find all fields mapped to the phone/cell descriptor
          if (addin.Settings.SearchMethod == CrmAddin.TempWorks.TempWorksSettings.SearchMethodEnum.AdvancedCustomField)
          {
            telephoneFields = ContactMethodDigitsGuids.ToList();
          }
          else
          {
            // In the other search modes, the phone columns are the ones whose properties map to
            // Phone or CellPhone and that have an id after lookup.
            foreach (var field in new List<AddressBookFieldDescriptor> { AddressBookFieldDescriptor.Phone, CellPhone })
            {
              var phoneguid = "";
              var proertyName = PropertyToDescriptorMap.FirstOrDefault(x => x.Value == field).Key;
              if (proertyName != null)
              {
                PropertyToGuidMap.TryGetValue(proertyName, out phoneguid);
                if (!string.IsNullOrEmpty(phoneguid))
                {
                  telephoneFields.Add(phoneguid);
                }
              }
            }
          }

          foreach (var guid in telephoneFields)
          {
            // With exactly 10 digits, several formats are tried. For example, 5551234567 yields
            // "(555) 123-4567", "555-123-4567", the bare digits and the raw input; Distinct drops
            // the raw input when it already equals the bare digits.
            if (searchParameters.TelephoneNumber.SearchDigits.DigitsOnly().Length == 10)
            {
              var digits = searchParameters.TelephoneNumber.SearchDigits.DigitsOnly();
              var searchValues = new List<string>();
              if (addin.Settings.SearchMethod == TempWorksSettings.SearchMethodEnum.AdvancedCustomField)
              {
                searchValues.Add(digits);
              }
              else
              {
                searchValues.Add($"({digits.Substring(0, 3)}) {digits.Substring(3, 3)}-{digits.Substring(6)}");
                searchValues.Add($"{digits.Substring(0, 3)}-{digits.Substring(3, 3)}-{digits.Substring(6)}");
                searchValues.Add(digits);
                searchValues.Add(searchParameters.TelephoneNumber.SearchDigits);
              }

              foreach (var searchvalue in searchValues.Distinct())
              {
                var rule1 = GetRule(guid, searchvalue);
                rules.Add(rule1);
              }
            }
            else
            {
              // Any other length becomes one rule with the digits only, or with the input exactly
              // as typed.
              if (addin.Settings.SearchMethod == TempWorksSettings.SearchMethodEnum.AdvancedCustomField)
              {
                var rule1 = GetRule(guid, searchParameters.TelephoneNumber.SearchDigits.DigitsOnly());
                rules.Add(rule1);
              }
              else
              {
                var rule1 = GetRule(guid, searchParameters.TelephoneNumber.SearchDigits);
                rules.Add(rule1);
              }
            }
          }
        }

        if (searchParameters.Names?.Length > 0)
        {
          //Divide into first name and last name so that we can try first/last with seperate values

          foreach (var field in new List<AddressBookFieldDescriptor> { AddressBookFieldDescriptor.FirstName, AddressBookFieldDescriptor.LastName, AddressBookFieldDescriptor.ContactName, AddressBookFieldDescriptor.CompanyName })
          {
            var guid = "";
            var property = PropertyToDescriptorMap.FirstOrDefault(x => x.Value == field).Key;
            if (property != null)
            {
              PropertyToGuidMap.TryGetValue(property, out guid);
              if (!string.IsNullOrEmpty(guid))
              {
                // With exactly two names and a mapped firstName, only the firstName and lastName
                // fields produce rules, placed in the subgroup; ContactName and CompanyName add
                // nothing in this case.
                if (searchParameters.Names.Length == 2 && PropertyToGuidMap.ContainsKey("firstName"))
                {
                  //Use the firstname and last name seperately
                  if (property == "firstName")
                  {
                    var rule1 = GetRule(guid, searchParameters.Names[0]);
                    ruleStart.Add(rule1);
                  }

                  if (property == "lastName")
                  {
                    var rule1 = GetRule(guid, searchParameters.Names[1]);
                    ruleStart.Add(rule1);
                  }
                }
                else
                {
                  // Otherwise every name is tried against every mapped name field, so 3 names and
                  // 2 mapped fields give 6 rules.
                  foreach (var name in searchParameters.Names)
                  {
                    var searchValue = GetRule(guid, name);
                    rules.Add(searchValue);
                  }
                }
              }
            }
          }
        }

        if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
        {
          foreach (var field in new List<AddressBookFieldDescriptor> { AddressBookFieldDescriptor.Email })
          {
            var guid = "";
            var property = PropertyToDescriptorMap.FirstOrDefault(x => x.Value == field).Key;
            if (property != null)
            {
              PropertyToGuidMap.TryGetValue(property, out guid);
              if (!string.IsNullOrEmpty(guid))
              {
                var searchValue = GetRule(guid, searchParameters.EmailAddress);
                rules.Add(searchValue);
              }
            }
          }
        }

        // Every mapped column is requested, so ConvertGuidFieldsToJson can find each one in the
        // returned rows.
        var fieldGuidsToReturn = PropertyToGuidMap.Values.ToArray();

        var sortField = "";
        PropertyToGuidMap.TryGetValue("lastmodified", out sortField);
        if (string.IsNullOrEmpty(sortField))
        {
          // Without a lastmodified mapping, the first mapped column is used for sorting; an empty
          // map makes First throw.
          sortField = PropertyToGuidMap.Values.First();
        }

        if (ruleStart.Count > 0)
        {
          // The first/last-name rules are wrapped in a nested group with code 0 and added as one
          // more entry of the outer rule list.
          var searchSubGroup = new
          {
            t0 = 0,
            t1 = false,
            t2 = ruleStart,
          };

          rules.Add(searchSubGroup);
        }

        //subgroup/rules need to be consistent for the search to work. non matching rules return no results
        var filter = JObject.FromObject(new
        {
          isOrGroup = false,
          query = new
          {
            rules = new
            {
              t0 = 1,
              t1 = false,
              t2 = rules,
            },
            fieldGuidsToReturn,
          },
          sorting = new[] { new { t0 = sortField, t1 = true } },
          skip = 0,
          take = 10,
        });

        // The filter requests only the first 10 rows, sorted on sortField with t1 set to true.
        var results1 = await addin.Client.AdvancedSearchAsync("Search/" + originTypeId, filter).ConfigureAwait(false);
        var data = (JArray)results1["data"] ?? new JArray();
        var total = results1["totalCount"];
        foreach (JObject dataElement in data)
        {
          // Rows come back keyed by column id, so they are re-keyed to property names before
          // conversion.
          var updatedResult = ConvertGuidFieldsToJson(dataElement);
          var result = GetAddressBookRecordFromJson(updatedResult);
          results.Add(result);
        }
      }
      catch (HttpResponseException ex)
      {
        if (ex.StatusCode == HttpStatusCode.Forbidden)
        {
          Logger.Error($"Failed to search {EntityApiEndPoint}, please check your api key has access to this resource.");
          // A forbidden search returns no records instead of throwing.
          return Array.Empty<AddressBookRecord>();
        }

        throw;
      }

      return results;
    }

    private JObject ConvertGuidFieldsToJson(JObject json)
    {
      var result = new JObject();
      // Each cell is an object whose "value" holds the data; a mapped column missing from the row
      // makes the indexer return null, and the next lookup then throws.
      result[IdProperty] = json["Id"]["value"];
      foreach (var item in PropertyToGuidMap)
      {
        result[item.Key] = json[item.Value]["value"];
      }
      return result;
    }

    /// <summary>
    /// List all records of this type
    /// </summary>
    /// <param name="pageNumber"></param>
    /// <param name="pageSize"></param>
    /// <returns></returns>
    internal async Task<AddressBookRecord[]> ListAsync(int pageNumber, int pageSize)
    {
      var addin = Addin as TempWorksAddin;

      try
      {
        // Unlike search results, listed rows are converted as returned, with no column-id
        // re-keying.
        var result = await addin.Client.GetList(EntityApiEndPoint, pageNumber, pageSize).ConfigureAwait(false);
        var data = (JArray)result["data"] ?? new JArray();
        var total = result["totalCount"];
        // The collection is filled, copied to an array and disposed before returning.
        using (var records = new BlockingCollection<AddressBookRecord>())
        {
          foreach (var item in data.Cast<JObject>())
          {
            var record = GetAddressBookRecordFromJson(item);
            records.Add(record);
          }

          return records.ToArray();
        }
      }
      catch (HttpResponseException ex)
      {
        if (ex.StatusCode == HttpStatusCode.Forbidden)
        {
          Logger.Error($"Failed to list {EntityApiEndPoint}, please check your api key has access to this resource.");
          return Array.Empty<AddressBookRecord>();
        }

        throw;
      }
    }
  }
}
