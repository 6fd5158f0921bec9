/*
 * Wraps the TempWorks HTTP API on top of the shared JSON client. The constructor stores the
 * account id and the auth token and sets the base address, so every call uses a path relative to
 * it. Each endpoint method sends an x-tw-token header that is rebuilt from the stored credentials
 * on every call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Json;
using IXRIRIX.Common.Networking;

namespace CrmAddin.TempWorks.Api
{
  class TempWorksRestClient : BaseJsonApiClient
  {

    private string _Token
    {
      // Base64 of the UTF-8 text "SID:token"; for example, SID "a" and token "b" give "a:b", which
      // encodes to "YTpi".
      get => Convert.ToBase64String(Encoding.UTF8.GetBytes(_AccountSID + ":" + _AuthToken));
    }

    /// <summary>
    /// Account SID
    /// </summary>
    private string _AccountSID = "";

    /// <summary>
    /// Auth Token
    /// </summary>
    private string _AuthToken = "";

    #region constructor

    /// <summary>
    /// Construct an instance of this class.
    /// </summary>
    /// <param name="http"></param>
    /// <param name="BaseAPIUrl"></param>
    /// <param name="AccountSID"></param>
    /// <param name="AuthToken"></param>
    internal
    TempWorksRestClient(HttpClient http, string BaseAPIUrl, string AccountSID, string AuthToken) : base(http)
    {
      this._AccountSID = AccountSID;
      this._AuthToken = AuthToken;

      // UriBuilder adds the http scheme when BaseAPIUrl has none.
      this.HttpClient.BaseAddress = new UriBuilder(BaseAPIUrl).Uri;
    }
    #endregion

    #region API Endpoints


    internal async
    Task<JObject> GetList(string entityType, int pageNo, int pageSize)
    {
      var headers = new[] { new KeyValuePair<string, string>("x-tw-token", _Token)};
      // The page number is zero-based: page 3 with size 20 sends skip=60&take=20.
      return await GetAsync<JObject>($"{entityType}?skip={(pageNo * pageSize)}&take={pageSize}", headers).ConfigureAwait(false);
    }

    internal async Task<JObject> GetColumns(int entityTypeId)
    {
      var headers = new[] { new KeyValuePair<string, string>("x-tw-token", _Token) };
      return await GetAsync<JObject>($"Search/{entityTypeId}/Columns", headers).ConfigureAwait(false);
    }

    //Requres post
    internal async
    Task<JObject> AdvancedSearchAsync(string path, JObject data)
    {
      var headers = new[] { new KeyValuePair<string, string>("x-tw-token", _Token) };
      // A null path becomes empty, so the post goes to the base address itself.
      return await PostAsync<JObject>(path ?? "", data, headers).ConfigureAwait(false);
    }

    internal async
    Task<JObject> UniveralSearchAsync(string path)
    {
      var headers = new[] { new KeyValuePair<string, string>("x-tw-token", _Token) };
      return await GetAsync<JObject>(path ?? "", headers).ConfigureAwait(false);
    }

    internal async Task<JObject> CreateObject(string entity, JObject data)
    {
      var headers = new[] { new KeyValuePair<string, string>("x-tw-token", _Token) };
      // Posts the data to the path given as the entity.
      return await PostAsync<JObject>(entity, data, headers).ConfigureAwait(false);
    }

    #endregion
  }
}
