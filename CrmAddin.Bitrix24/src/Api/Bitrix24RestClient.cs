/*
 * Wraps a JSON HTTP client around a Bitrix24 REST address so that relative endpoint names sit
 * under the /rest/ path. The read calls build a relative path or a list query and return the raw
 * JObject. The three create calls post a JObject to a named method and return its result member as
 * a string. Photos are fetched as bytes and wrapped in a RawImage.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Diagnostics;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;

namespace CrmAddin.Bitrix24.Api
{
  internal class Bitrix24RestClient : BaseJsonApiClient
  {

    private OAuthClient _oauth;

    internal Bitrix24RestClient(HttpClient http, OAuthClient oauth, string apiBase) : base(http)
    {
      _oauth = oauth;
      // UriBuilder keeps the scheme, host and port of apiBase but replaces its path with /rest/.
      // The trailing slash lets a relative name such as crm.company.add append to it rather than
      // replace the last segment.
      HttpClient.BaseAddress = new UriBuilder(apiBase)
      {
        Path = "/rest/"
      }.Uri;
    }

    internal async Task<JObject> GetAsync(string objectType, string id)
    {
      // Example: crm.company.list and id 42 give crm.company.list/42/.
      return await GetAsync<JObject>(objectType + "/" + id + "/").ConfigureAwait(false);
    }

    internal async Task<JObject> ListAsync(string objectType, int pos, int count)
    {
      // Example: objectType crm.company.list with pos 50 gives
      // crm.company.list?&select[]=*&select[]=PHONE&select[]=EMAIL&start=50.
      return await GetAsync<JObject>($"{objectType}?&select[]=*&select[]=PHONE&select[]=EMAIL&start={pos}").ConfigureAwait(false);
    }

    internal async Task<JObject> GetRelatedAsync(string path)
    {
      return await GetAsync<JObject>(path).ConfigureAwait(false);
    }

    internal async Task<RawImage> DownloadPhotoAsync(string url) {
      try {
        var photo = await this.GetBytes(url).ConfigureAwait(false);
        return new RawImage(photo);
      } catch(Exception err) {
        throw err;
      }
    }

    internal async Task<string> CreateCompany(JObject company)
    {
      string endpoint = "crm.company.add";
      var result = await PostAsync<JObject>(endpoint, company).ConfigureAwait(false);
      // This is the response's result member converted to a string, or null if the response has no
      // such member.
      return (string)result["result"];
    }

    internal async Task<string> CreateContact(JObject contact)
    {
      string endpoint = "crm.contact.add";
      var result = await PostAsync<JObject>(endpoint, contact).ConfigureAwait(false);
      return (string)result["result"];
    }

    internal async Task<string> CreateActivity(JObject activity)
    {
      string endpoint = "crm.activity.add";
      var result = await PostAsync<JObject>(endpoint, activity).ConfigureAwait(false);
      return (string)result["result"];
    }
  }
}
