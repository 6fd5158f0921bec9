using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Networking;
using Newtonsoft.Json.Linq;

namespace CrmAddin.ReallySimpleSystems.Api
{
  /// <summary>
  /// The Really Simple Systems REST API; the handler signs each request with the token. A list answers
  /// {"list": [{"record": {...}, "metadata": {...}}]}, a new record {"record": {...}, "metadata": {"url": ...}}.
  /// </summary>
  internal class ReallySimpleSystemsRestClient : BaseJsonApiClient
  {
    internal ReallySimpleSystemsRestClient(HttpClient http, string apiBase) : base(http)
    {
      HttpClient.BaseAddress = new System.Uri(apiBase);
    }

    /// <summary>
    /// Reads one user: a wrong token or domain throws.
    /// </summary>
    internal Task TestConnection() => ListAsync("users", 1, 1, CancellationToken.None);

    internal Task<JObject> Create(string resource, JObject record) => PostAsync<JObject>(resource, record);

    /// <summary>
    /// One page (from 1) of a resource's records.
    /// </summary>
    internal async Task<JArray> ListAsync(string resource, int page, int pageSize, CancellationToken cancel)
    {
      var res = await GetAsync<JObject>($"{resource}?page={page}&limit={pageSize}", cancel).ConfigureAwait(false);
      return res["list"] as JArray ?? new JArray();
    }
  }
}
