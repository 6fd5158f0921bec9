/*
 * Reads SharePoint sites, lists, columns and item pages from Microsoft Graph v1.0. Create builds
 * an HttpClient whose handler signs each request through MSAL, with the add-in's logging handler
 * beneath it, and persists any new login hint MSAL reports. Each query method then issues a GET on
 * a path relative to the base address and maps the camelCase JSON onto the response types, so a
 * non-success status surfaces as an exception from GetStringAsync.
 */
namespace CrmAddin.SharePointLists.Api {
  using Microsoft.Identity.Client;
  using Newtonsoft.Json;
  using Newtonsoft.Json.Serialization;
  using System;
  using System.Net.Http;
  using System.Threading.Tasks;
  using IXRIRIX.Common.CrmAddin;
  using IXRIRIX.Common.Logging;
  using IXRIRIX.Common.Networking;
  using Logger = IXRIRIX.Common.Logging.Logger;

  /// <summary>
  /// Thin Graph client: GETs relative paths against v1.0 and reads camelCase JSON.
  /// </summary>
  internal class SharePointGraphClient {
    internal const string GraphBaseUrl = "https://graph.microsoft.com/v1.0/";
    private readonly HttpClient _httpClient;
    private readonly JsonSerializerSettings _jsonSettings;

    internal static SharePointGraphClient Create(SharePointListsAddin addin, IPublicClientApplication msalApp, string loginHint)
    {
      var httpClient = HttpClientFactory.Default
        .CreateHttpClient(inner =>
        {
          // Requests pass through the MSAL handler first and then the logging handler built around
          // the factory's inner handler.
          var msal = new MsalAuth(addin.CreateLoggingHttpHandler(inner), msalApp, loginHint, SharePointListsSettings.Scopes);
          // The handler is built inside the factory callback, so this subscription is tied to the
          // handler the client actually uses.
          msal.LoggedIn += (sender, hint) =>
          {
            // Saves only when settings have storage and the hint really changed.
            if (addin.Settings != null && addin.Settings.Storage != null && addin.Settings.LoginHint != hint)
            {
              Logger.Info("Saving new login hint: " + hint);
              addin.Settings.LoginHint = hint;
              addin.Settings.Save();
            }
          };
          return msal;
        });
      
      // The trailing slash in GraphBaseUrl matters: without it, relative paths would replace the
      // "v1.0" segment instead of being appended after it.
      httpClient.BaseAddress = new Uri(GraphBaseUrl);

      return new SharePointGraphClient(httpClient);
    }

  /// <summary>
  /// camelCase naming matches Graph's JSON fields to PascalCase properties.
  /// </summary>
  private SharePointGraphClient(HttpClient client) {
    _httpClient = client;
    // Built once per client and shared by every deserialising call below.
    _jsonSettings = new JsonSerializerSettings() {
        ContractResolver = new DefaultContractResolver {
          NamingStrategy = new CamelCaseNamingStrategy()
        }
      };
    }

    internal async Task<GraphResponse<Site>> SearchSitesAsync(string query) {
      // The query is not URL-encoded.
      var json = await _httpClient.GetStringAsync("sites?search=" + query).ConfigureAwait(false);
      return JsonConvert.DeserializeObject<GraphResponse<Site>>(json, _jsonSettings);
    }

    internal async Task<GraphResponse<ListMetadata>> GetListsAsync(string siteId) {
      var json = await _httpClient.GetStringAsync("sites/" + siteId + "/lists").ConfigureAwait(false);
      return JsonConvert.DeserializeObject<GraphResponse<ListMetadata>>(json, _jsonSettings);
    }

    internal async Task<ListMetadata> GetListAsync(string siteId, string listId) {
      var json = await _httpClient.GetStringAsync("sites/" + siteId + "/lists/" + listId).ConfigureAwait(false);
      return JsonConvert.DeserializeObject<ListMetadata>(json, _jsonSettings);
    }

    internal async Task<GraphResponse<ColumnDefinition>> GetColumnsAsync(string siteId, string listId) {
      var json = await _httpClient.GetStringAsync("sites/" + siteId + "/lists/" + listId + "/columns").ConfigureAwait(false);
      return JsonConvert.DeserializeObject<GraphResponse<ColumnDefinition>>(json, _jsonSettings);
    }

    /// <summary>
    /// Relative path, resolved against GraphBaseUrl.
    /// </summary>
    internal static string GetFirstListItemsDeltaUrl(string siteId, string listId) {
      // Example: site "a" and list "b" give "sites/a/lists/b/items/delta", which resolves to the
      // delta endpoint under v1.0.
      return "sites/" + siteId + "/lists/" + listId + "/items/delta";
    }

    /// <summary>
    /// Takes either a relative path or the absolute link Graph returns.
    /// </summary>
    internal async Task<GraphResponse<T>> GetNextPageAsync<T>(string nextLink) {
      // An absolute nextLink ignores BaseAddress, so Graph's own paging links are used unchanged.
      var json = await _httpClient.GetStringAsync(nextLink).ConfigureAwait(false);
      return JsonConvert.DeserializeObject<GraphResponse<T>>(json, _jsonSettings);
    }

  }
}
