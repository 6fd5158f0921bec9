using System;
using System.Collections.Specialized;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Networking;

namespace CrmAddin.SimPro.Api
{
    // simPRO REST API v1.0 of one build ("https://{subdomain}.simprosuite.com/api/v1.0/"), with the user's access token.
    internal class SimProRestClient : BaseJsonApiClient
    {
        internal SimProRestClient(HttpClient http, string apiBaseUrl, string subdomain, string accessToken) : base(http)
        {
            http.BaseAddress = new Uri(string.Format(apiBaseUrl, subdomain));
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        }

        internal Task<JArray> GetCompanies() => GetAsync<JArray>("companies/");

        internal async Task<JArray> ListAsync(string companyId, string endpoint, NameValueCollection query) =>
            await GetAsync<JArray>($"companies/{companyId}/{endpoint}/?{query.XamarinSafeQueryToString()}").ConfigureAwait(false) ?? new JArray();

        internal Task<JObject> GetObject(string companyId, string path) => GetAsync<JObject>($"companies/{companyId}/{path}");

        internal Task<JObject> CreateObject(string companyId, string path, JObject content) => PostAsync<JObject>($"companies/{companyId}/{path}", content);
    }
}
