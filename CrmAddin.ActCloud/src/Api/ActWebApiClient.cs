using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;

namespace CrmAddin.ActCloud.Api
{
    // The Act! Web API beside the configured Act! site (https://host/act.web.api/): a bearer token from "authorize"
    // (Basic user and password, the database in the Act-Database-Name header), OData lists and record creation.
    internal class ActWebApiClient
    {
        private readonly HttpClient _httpClient;
        private readonly ActCloudSettings _settings;

        public ActWebApiClient(HttpClient httpClient, ActCloudSettings settings)
        {
            _httpClient = httpClient;
            _settings = settings;
            _httpClient.BaseAddress = new Uri(new Uri(settings.Url), "/act.web.api/");
        }

        // Signs in when no token is kept, and keeps the new token in the settings.
        internal async Task GetRegistrationAsync()
        {
            if (!string.IsNullOrEmpty(_settings.Token))
                return;
            using (var request = new HttpRequestMessage(HttpMethod.Get, "authorize"))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(_settings.Username + ":" + _settings.Password)));
                request.Headers.Add("Act-Database-Name", _settings.Database);
                using (var response = await _httpClient.SendAsync(request).ConfigureAwait(false))
                {
                    var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                        throw new UserFriendlyException("Act! refused the user name, password or database.");
                    if (!response.IsSuccessStatusCode)
                        throw new HttpResponseException(response.StatusCode, text);
                    _settings.Token = text.Trim().Trim('"');
                }
            }
            await _settings.Save().ConfigureAwait(false);
        }

        // An expired token is dropped and the request made once more after a new sign-in.
        private async Task<JToken> SendAsync(HttpMethod method, string uri, object body = null, bool retry = true)
        {
            await GetRegistrationAsync().ConfigureAwait(false);
            using (var request = new HttpRequestMessage(method, uri))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _settings.Token);
                if (body != null)
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                using (var response = await _httpClient.SendAsync(request).ConfigureAwait(false))
                {
                    var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (response.StatusCode == HttpStatusCode.Unauthorized && retry)
                    {
                        _settings.Token = null;
                        return await SendAsync(method, uri, body, false).ConfigureAwait(false);
                    }
                    if (!response.IsSuccessStatusCode)
                        throw new HttpResponseException(response.StatusCode, text);
                    return string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text);
                }
            }
        }

        internal async Task<JObject[]> GetListAsync(string resource, string select, string expand, int skip, int top, string filter)
        {
            var query = HttpUtility.ParseQueryString("");
            if (!string.IsNullOrEmpty(select))
                query["$select"] = select;
            if (!string.IsNullOrEmpty(expand))
                query["$expand"] = expand;
            if (!string.IsNullOrEmpty(filter))
                query["$filter"] = filter;
            query["$skip"] = skip.ToString();
            query["$top"] = top.ToString();
            var result = await SendAsync(HttpMethod.Get, "api/" + resource + "?" + query).ConfigureAwait(false);
            return ((result as JArray) ?? (result?["value"] as JArray) ?? new JArray()).ToObject<JObject[]>();
        }

        internal async Task<JObject> CreateRecordAsync(string resource, object record) =>
            (JObject)await SendAsync(HttpMethod.Post, "api/" + resource, record).ConfigureAwait(false);
    }
}
