/*
 * Calls the Zoho Desk REST endpoints through the base JSON client's GetAsync and PostAsync, using
 * paths relative to that client's HttpClient. Each method builds a query string from the filters
 * it was given. The two search methods return an empty ZohoDeskSearchResult when the response is
 * null. The list-style methods read the "data" array and return an empty array when it is missing.
 * Server info is fetched before any token exists, using a separate logged HttpClient, and every
 * HTTP error response is turned into a ZohoDeskException by the override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using CrmAddin.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using IXRIRIX.Common;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Networking;

namespace CrmAddin.ZohoDesk.Api
{
  class ZohoDeskApiClient : BaseJsonApiClient
  {
    /// <summary>
    /// Builds a short-lived HttpClient whose handler logs each request and response under one
    /// logger name, then parses the server-info body into a JObject.
    /// </summary>
    internal static async Task<JObject> GetServersAsync()
    {
      // Cannot use the existing HttpClient since we don't have a token yet.
      using (var http = HttpClientFactory.Default.CreateHttpClient(handler => new HttpClientLoggingHandler2(handler,
        requestLog => DataLogger.Log("ZohoDeskServerInfoClient", DataDirection.Sent, requestLog),
        responseLog => DataLogger.Log("ZohoDeskServerInfoClient", DataDirection.Received, responseLog))))
        return JObject.Parse(await http.GetStringAsync(@"https://accounts.zoho.com/oauth/serverinfo").ConfigureAwait(false));
    }

    internal ZohoDeskApiClient(HttpClient http) : base(http) { }

    internal async Task<ZohoDeskSearchResult> ContactsSearchAsync(string id, string email, string phone,
      string mobile, string[] names, int from, int limit)
    {
      // An empty parsed collection is writable, and its ToString encodes the values; only the
      // filters that are non-empty get added.
      var queryString = HttpUtility.ParseQueryString("");
      if (!string.IsNullOrEmpty(id)) queryString["id"] = id;
      if (!string.IsNullOrEmpty(email)) queryString["email"] = email;
      if (!string.IsNullOrEmpty(phone)) queryString["phone"] = phone;
      if (!string.IsNullOrEmpty(mobile)) queryString["mobile"] = mobile;
      // Blank names are dropped, each remaining name gets a trailing "*", and the names are joined
      // with commas, so {"Ann", " ", "Bo"} becomes "Ann*,Bo*"; a null or all-blank array adds no
      // fullName.
      if (names?.Any(n => !string.IsNullOrWhiteSpace(n)) ?? false) queryString["fullName"] = string.Join(",", names.Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n + "*"));
      queryString["from"] = @from.ToString();
      queryString["limit"] = limit.ToString();
      // A null response becomes an empty result whose Data is an empty array, so callers can
      // iterate without checks.
      return await GetAsync<ZohoDeskSearchResult>(@"contacts/search?" + queryString.XamarinSafeQueryToString()).ConfigureAwait(false) ?? new ZohoDeskSearchResult();
    }

    internal async Task<ZohoDeskSearchResult> AccountsSearchAsync(string id, string name, string all, int from, int limit)
    {
      // The collection is seeded with sortBy=accountName, and the other filters are added to it.
      var queryString = HttpUtility.ParseQueryString("sortBy=accountName");
      if (!string.IsNullOrEmpty(id)) queryString["id"] = id;
      if (!string.IsNullOrWhiteSpace(name)) queryString["accountName"] = name + "*";
      if (!string.IsNullOrEmpty(all)) queryString["_all"] = all;
      queryString["from"] = @from.ToString();
      queryString["limit"] = limit.ToString();
      return await GetAsync<ZohoDeskSearchResult>(@"accounts/search?" + queryString.XamarinSafeQueryToString()).ConfigureAwait(false) ?? new ZohoDeskSearchResult();
    }

    internal async Task<JObject[]> GetRelatedRecordsAsync(string recordType, string recordId, string relatedApiName, int count)
    {
      var results = new List<JObject>();
      var q = HttpUtility.ParseQueryString("");
      // The page size is capped at 100. For count 30 the loop asks for 30 and stops, because a
      // page under 100 ends it. For count 250 it asks for pages at from 0, 100 and 200. Because
      // whole pages are kept, count 150 can yield up to 200 records.
      q["limit"] = Math.Min(100, count).ToString();
      int from = 0;
      while (results.Count < count)
      {
        q["from"] = from.ToString();
        // A response without "data" gives an empty page, which ends the loop on the next check.
        var records = (await GetAsync<JObject>($"{recordType}/{recordId}/{relatedApiName}?{q}").ConfigureAwait(false))?["data"]?.ToObject<JObject[]>() ?? Array.Empty<JObject>();
        results.AddRange(records);
        // A page shorter than 100 is taken as the last page.
        if (records.Length < 100) break;
        from += 100;
      }
      return results.ToArray();
    }

    internal async Task<JObject> GetAccountAsync(string id)
    {
      return await GetAsync<JObject>($"accounts/{id}").ConfigureAwait(false);
    }

    internal async Task<ZohoDeskCall> CreateCallAsync(ZohoDeskCall call)
    {
      return await PostAsync<ZohoDeskCall>($"calls", call).ConfigureAwait(false);
    }

    /// <summary>
    /// Always returns true, so every error response is replaced by the exception built from its
    /// body.
    /// </summary>
    protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
    {
      apiException = ZohoDeskException.CreateFromErrorResponse(hrx);
      return true;
    }

    internal async Task<ZohoDeskAgent> GetMyInfoAsync()
    {
      // The include is what fills ZohoDeskAgent.AssociatedDepartments.
      return await GetAsync<ZohoDeskAgent>($"myinfo?include=associatedDepartments").ConfigureAwait(false);
    }

    internal async Task<JObject[]> ListAsync(string resource, string[] fields, string[] includes, int from, int limit)
    {
      var queryString = HttpUtility.ParseQueryString("");
      queryString["limit"] = limit.ToString();
      queryString["from"] = from.ToString();
      queryString["sortBy"] = "-modifiedTime";
      // Null or empty field and include arrays add no parameter.
      if (fields?.Length > 0) queryString["fields"] = string.Join(",", fields);
      if (includes?.Length > 0) queryString["include"] = string.Join(",", includes);
      return (await GetAsync<JObject>($"{resource}?{queryString.XamarinSafeQueryToString()}").ConfigureAwait(false))?["data"]?.ToObject<JObject[]>() ?? Array.Empty<JObject>();
    }

    internal async Task<JObject> InsertAsync(string resource, JObject json)
    {
      return await PostAsync<JObject>($"{resource}", json).ConfigureAwait(false);
    }

    internal async Task<JObject[]> GetFieldsAsync(string moduleName)
    {
      return (await GetAsync<JObject>($"organizationFields?module={moduleName}").ConfigureAwait(false))?["data"]?.ToObject<JObject[]>() ?? Array.Empty<JObject>();
    }
  }

  public class ZohoDeskAgent
  {
    public ZohoDeskAgentAssociatedDepartment[] AssociatedDepartments { get; set; }
    public string Name { get; set; }
  }

  public class ZohoDeskAgentAssociatedDepartment
  {
    public string Name { get; set; }
    public string Id { get; set; }
  }

  /// <summary>
  /// The camel-case strategy serializes Subject as "subject" and ContactId as "contactId".
  /// </summary>
  [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
  public class ZohoDeskCall
  {
    /// <summary>
    /// A null Id is left out, so a new call can be posted without one.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string Id { get; set; }
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]// Can't be posted, but is retrieved
    public string WebUrl { get; set; }
    public string Subject { get; set; }
    /// <summary>
    /// DepartmentId and ContactId have no ignore rule, so a value of 0 is still sent.
    /// </summary>
    public long DepartmentId { get; set; }
    public string StartTime { get; set; }
    public string Direction { get; set; }
    public int Duration { get; set; }
    public string Status { get; set; }
    public string Description { get; set; }
    public long ContactId { get; set; }
  }
}
