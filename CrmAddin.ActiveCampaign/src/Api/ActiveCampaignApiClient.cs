/*
 * Wraps the contacts list endpoint, turning optional filters into a query string and reading the
 * reply into the contacts array and the total count used for paging.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.Networking;

namespace CrmAddin.ActiveCampaign.Api
{
  internal class ActiveCampaignApiClient : BaseJsonApiClient
  {
    internal ActiveCampaignApiClient(ActiveCampaignAddin addin) : base(addin.CreateLoggingHttpClient())
    {

    }

    internal async Task<SearchContactsResponse> GetContactsAsync(string[] contactIds = null, string search = null, DateTime updatedAfterUtc = default, DateTime createdAfterUtc = default, int limit = 20, int offset = 0)
    {
      var queryString = HttpUtility.ParseQueryString(string.Empty);
      foreach (var id in contactIds ?? Enumerable.Empty<string>())
      {
        // Each id is added under the same key, so several ids repeat it in the query.
        queryString.Add("contactIDs", id);
      }
      if(!string.IsNullOrEmpty(search))
      {
        queryString["search"] = search;
      }
      if(updatedAfterUtc != default)
      {
        // The round-trip format keeps the full timestamp and its kind.
        queryString["filters[updated_after]"] = updatedAfterUtc.ToString("O");
      }
      if (createdAfterUtc != default)
      {
        queryString["filters[created_after]"] = createdAfterUtc.ToString("O");
      }
      // Limit is clamped to 1..100, so 200 is sent as 100 and 0 as 1; a negative offset becomes 0.
      queryString["limit"] = Math.Max(1, Math.Min(ActiveCampaignSettings.ApiMaxLimit, limit)).ToString();
      queryString["offset"] = Math.Max(0, offset).ToString();
      return await GetAsync<SearchContactsResponse>($@"contacts?{queryString}").ConfigureAwait(false);
    }
  }

  public class SearchContactsResponse
  {
    public JObject[] Contacts { get; set; }
    public Meta Meta { get; set; }
  }

  public class Meta
  {
    public long Total { get; set; }
  }
}
