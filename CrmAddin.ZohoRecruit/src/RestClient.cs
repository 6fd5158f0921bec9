using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.ZohoRecruit
{
    // Recruit v2 REST calls against the regional base address; tokens are attached by AuthorizingHandler.
    class RestClient
    {
        private readonly HttpClient _http;
        private readonly ZohoRecruitAddin _addin;

        internal RestClient(ZohoRecruitAddin addin, Uri uri)
        {
            _addin = addin;
            _http = HttpClientFactory.Default.CreateHttpClient(hch => new AuthorizingHandler(addin.CreateLoggingHttpHandler(hch), addin.OAuth.RetryRequired, addin.OAuth.GetAccessTokenAsync));
            _http.BaseAddress = uri;
        }

        internal static async Task<JObject> GetServersAsync()
        {
            using (var http = HttpClientFactory.Default.CreateHttpClient(handler => new HttpClientLoggingHandler2(handler, requestLog => DataLogger.Log("ZohoRecruitServerInfoClient", DataDirection.Sent, requestLog), responseLog => DataLogger.Log("ZohoRecruitServerInfoClient", DataDirection.Received, responseLog))))
            {
                return JObject.Parse(await http.GetStringAsync("https://accounts.zoho.com/oauth/serverinfo").ConfigureAwait(false));
            }
        }

        internal async Task<Org> GetOrganizationId()
        {
            var result = JObject.Parse(await _http.GetStringAsync("org").ConfigureAwait(false)).ToObject<OrgResult>();
            return result?.Org?.FirstOrDefault();
        }

        internal async Task<JObject> DescribeFieldsAsync(string moduleApiName)
        {
            return JObject.Parse(await _http.GetStringAsync("settings/fields?module=" + moduleApiName).ConfigureAwait(false));
        }

        internal async Task<AddressBookRecord> GetRecordAsync(ZohoRecruitModule module, string id)
        {
            return (await GetRecordsAsync(module.ApiName + "/" + id, HttpUtility.ParseQueryString(string.Empty), module).ConfigureAwait(false)).FirstOrDefault();
        }

        internal Task<IEnumerable<AddressBookRecord>> ListRecordsAsync(ZohoRecruitModule module)
        {
            return GetRecordsAsync(module.ApiName, HttpUtility.ParseQueryString(string.Empty), module);
        }

        internal Task<IEnumerable<AddressBookRecord>> SearchRecordsAsync(ZohoRecruitModule module, NameValueCollection query)
        {
            return GetRecordsAsync(module.ApiName + "/search", query, module);
        }

        // Pages from 1 until info.more_records is no longer true; an empty answer (204) ends it.
        private async Task<IEnumerable<AddressBookRecord>> GetRecordsAsync(string path, NameValueCollection query, ZohoRecruitModule module)
        {
            var results = new List<AddressBookRecord>();
            for (var page = 1; ; page++)
            {
                query["page"] = page.ToString(CultureInfo.InvariantCulture);
                var response = await _http.GetStringAsync(path + "?" + query.XamarinSafeQueryToString()).ConfigureAwait(false);
                if (string.IsNullOrEmpty(response))
                    break;
                var records = JObject.Parse(response);
                results.AddRange(records["data"].Values<JObject>().Select(o => ToRecord(module, o)));
                if (records.SelectToken("info.more_records")?.Type != JTokenType.Boolean || !records.SelectToken("info.more_records").Value<bool>())
                    break;
            }
            return results;
        }

        // A lookup value (an object with id and name) gives its name.
        private AddressBookRecord ToRecord(ZohoRecruitModule module, JObject record)
        {
            var fields = module.Fields.Select(f =>
            {
                var token = record[f.ApiName];
                if (token is JObject lookup)
                    token = lookup["name"];
                var value = f.Descriptor.WellKnownName == FieldWellKnownName.Picture || token == null || token.Type == JTokenType.Null ? null : ((JValue)token).Value;
                return new AddressBookField(f.Descriptor, value);
            });
            return new AddressBookRecord(_addin.RecordTypes.First(rt => rt.Id.Equals(module.ApiName, StringComparison.OrdinalIgnoreCase)), (string)record["id"], fields.ToArray());
        }

        // Full_Name is sent as First_Name and Last_Name, split at the last space.
        internal async Task<AddressBookRecord> InsertAsync(AddressBookRecord addressBookRecord)
        {
            var jo = new JObject();
            var module = _addin.Modules.First(m => m.ApiName.Equals(addressBookRecord.Type.Id, StringComparison.OrdinalIgnoreCase));
            foreach (var field in addressBookRecord.Fields.Where(f => f.Value is string s && s.Length > 0))
            {
                var match = module.Fields.FirstOrDefault(mf => mf.Descriptor.Id == field.Descriptor.Id);
                if (match == null)
                    continue;
                var value = (string)field.Value;
                if (match.ApiName == "Full_Name")
                {
                    var n = value.LastIndexOf(' ');
                    if (n > 0)
                        jo["First_Name"] = value.Substring(0, n);
                    jo["Last_Name"] = value.Substring(n + 1);
                }
                else
                {
                    jo[match.ApiName] = value;
                }
            }

            var response = JObject.Parse(await _http.PostJsonForResultAsString(addressBookRecord.Type.Id, new JObject(new JProperty("data", new JArray(jo)))).ConfigureAwait(false));
            foreach (var status in (JArray)response["data"] ?? new JArray())
            {
                if ("error".Equals((string)status["status"], StringComparison.Ordinal))
                {
                    Logger.Error("Insert failed: " + response, nameof(InsertAsync));
                    throw new ArgumentException((string)status["message"]);
                }
            }
            return addressBookRecord.AssignId((string)response.SelectToken("data[0].details.id"));
        }

        internal async Task<RawImage> GetPictureAsync(string moduleName, string id)
        {
            using (var response = await _http.GetAsync(moduleName + "/" + id + "/photo").ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode || response.Content.Headers.ContentType == null)
                    return null;
                return new RawImage(await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false), response.Content.Headers.ContentType.MediaType);
            }
        }

        internal async Task<JObject> AddActivityAsync(CallActivity activity)
        {
            return JObject.Parse(await _http.PostJsonForResultAsString("Calls", new { data = new[] { activity } }).ConfigureAwait(false));
        }

        internal async Task<IEnumerable<JObject>> ListRelatedRecordsAsync(string moduleName, string id, string relatedName, int count)
        {
            var response = await _http.GetStringAsync(moduleName + "/" + id + "/" + relatedName + "?per_page=" + Math.Min(200, count).ToString(CultureInfo.InvariantCulture)).ConfigureAwait(false);
            return string.IsNullOrEmpty(response) ? Enumerable.Empty<JObject>() : JObject.Parse(response)["data"].Values<JObject>();
        }
    }
}
