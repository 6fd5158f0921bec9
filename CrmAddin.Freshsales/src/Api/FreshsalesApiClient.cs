using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Freshsales.Api
{
    // The Freshsales REST API under https://<bundle alias>.freshsales.io/api/ ("Token token=<API key>").
    internal class FreshsalesApiClient : BaseJsonApiClient
    {
        internal FreshsalesApiClient(HttpClient httpClient) : base(httpClient)
        {
        }

        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
        {
            var message = hrx.Content?.TrimStart().StartsWith("{") == true ? (string)JObject.Parse(hrx.Content).SelectToken("message") ?? (string)JObject.Parse(hrx.Content).SelectToken("errors.message[0]") : null;
            apiException = message == null ? null : new UserFriendlyException(message);
            return message != null;
        }

        // Choices of a selector, e.g. "contact_statuses" -> [{id, name}, ...].
        internal async Task<JToken[]> GetSelectorAsync(string name) =>
            (await GetAsync<JObject>("selector/" + name).ConfigureAwait(false))[name]?.ToArray() ?? Array.Empty<JToken>();

        internal async Task<PageResult> DoFilteredSearchAsync(string resourceType, FilteredSearchBody search, string collection, string include, int page = 1)
        {
            var uri = $"filtered_search/{resourceType}?page={page}" + (string.IsNullOrEmpty(include) ? "" : "&include=" + include);
            var json = await PostAsync<JObject>(uri, JObject.FromObject(search)).ConfigureAwait(false);
            return new PageResult { Records = json[collection]?.ToObject<JObject[]>() ?? Array.Empty<JObject>(), Meta = json["meta"]?.ToObject<PageInfo>() };
        }

        internal Task<JObject> GetRecordAsync(string collection, string id, string resourceType, string include) =>
            GetAsync<JObject>($"{collection}/{id}" + (string.IsNullOrEmpty(include) ? "" : "?include=" + include));

        internal async Task<JObject> CreateRecordAsync(string collection, JObject json, string resourceType, string include)
        {
            var uri = collection + (string.IsNullOrEmpty(include) ? "" : "?include=" + include);
            return (JObject)(await PostAsync<JObject>(uri, new JObject(new JProperty(resourceType, json))).ConfigureAwait(false))[resourceType];
        }

        internal Task PostPhoneCallAsync(PhoneCall phoneCall) =>
            PostAsync<JObject>("phone_calls", new JObject(new JProperty("phone_call", JObject.FromObject(phoneCall))));

        // The id of the account with this name; a new account when there is none.
        internal async Task<long> GetAccountIdAsync(string name)
        {
            var search = new FilteredSearchBody { FilterRule = new[] { new FilterRule { Attribute = "name", Operator = "is_in", Value = new[] { name } } } };
            var found = await DoFilteredSearchAsync("sales_account", search, "sales_accounts", null).ConfigureAwait(false);
            if (found.Records.Length > 0)
                return (long)found.Records[0]["id"];
            return (long)(await CreateRecordAsync("sales_accounts", new JObject(new JProperty("name", name)), "sales_account", null).ConfigureAwait(false))["id"];
        }
    }
}
