using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using Newtonsoft.Json.Linq;

namespace CrmAddin.VinSolutions.Api
{
    // The VinSolutions gateway: a bearer token from the client-credentials flow plus the product's api_key on each call.
    internal class VinSolutionsRestClient : BaseJsonApiClient
    {
        private readonly VinSolutionsSettings _settings;

        public VinSolutionsRestClient(OAuthClient oauth, VinSolutionsSettings settings)
            : base(CreateHttpClient(oauth, settings))
        {
            _settings = settings;
        }

        private static HttpClient CreateHttpClient(OAuthClient oauth, VinSolutionsSettings settings)
        {
            var http = HttpClientFactory.Default.CreateHttpClient(inner => new AuthorizingHandler(inner, oauth.RetryRequired, oauth.GetAccessTokenAsync, "Bearer"));
            http.BaseAddress = new Uri(settings.APIBase.AddSuffix("/"));
            return http;
        }

        private KeyValuePair<string, string> ContactKey => new KeyValuePair<string, string>("api_key", _settings.ContactApiKey);

        private string Tenant => $"dealerId={HttpUtility.UrlEncode(_settings.DealerId)}&userId={HttpUtility.UrlEncode(_settings.UserId)}";

        internal Task<JArray> GetDealers() => GetAsync<JArray>("gateway/v1/organization/dealers", ContactKey);

        internal Task<JArray> GetUsers(int dealerId) => GetAsync<JArray>($"gateway/v1/tenant/user?dealerId={dealerId}", ContactKey);

        internal Task<JObject> GetContact(int contactId) => GetAsync<JObject>($"gateway/v1/contact/{contactId}?{Tenant}", ContactKey);

        internal async Task<JArray> SearchContactsAsync(SearchParameters searchParameters)
        {
            var query = Tenant;
            if (searchParameters.TelephoneNumber != null)
                query += "&phone=" + HttpUtility.UrlEncode(searchParameters.TelephoneNumber.SearchDigits);
            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
                query += "&email=" + HttpUtility.UrlEncode(searchParameters.EmailAddress);
            var names = string.Join(" ", searchParameters.Names?.SelectNonEmptyAndTrim() ?? Enumerable.Empty<string>());
            if (names.Length > 0)
                query += "&fullName=" + HttpUtility.UrlEncode(names);
            return await GetAsync<JArray>("gateway/v1/contact?" + query, ContactKey).ConfigureAwait(false) ?? new JArray();
        }

        internal Task<JObject> CreateContactAsync(string json) =>
            PostAsync<JObject>("gateway/v1/contact", JObject.Parse(json), new[] { ContactKey });

        internal Task CreateCallDetailAsync(string json) =>
            PostAsync("gateway/v1/callDetail", JObject.Parse(json), new[] { new KeyValuePair<string, string>("api_key", _settings.CallApiKey) });
    }
}
