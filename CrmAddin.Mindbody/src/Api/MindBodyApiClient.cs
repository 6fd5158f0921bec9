using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Networking;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Mindbody.Api
{
    // The Mindbody public API v6: every request carries the Api-Key and SiteId headers and the staff user token, which
    // is issued for the username and password on first use.
    internal class MindBodyApiClient : BaseJsonApiClient
    {
        private readonly HttpClient _pictures;
        private readonly string _apiKey;
        private readonly string _siteId;
        private readonly string _username;
        private readonly string _password;
        private readonly SemaphoreSlim _tokenLock = new SemaphoreSlim(1, 1);
        private string _token;

        public MindBodyApiClient(HttpClient httpClient, HttpClient pictures, string apiKey, string siteId, string username, string password)
            : base(httpClient)
        {
            _pictures = pictures;
            _apiKey = apiKey;
            _siteId = siteId;
            _username = username;
            _password = password;
        }

        private IEnumerable<KeyValuePair<string, string>> SiteHeaders => new Dictionary<string, string> { ["Api-Key"] = _apiKey, ["SiteId"] = _siteId };

        private async Task<IEnumerable<KeyValuePair<string, string>>> Headers()
        {
            await _tokenLock.WaitAsync().ConfigureAwait(false);
            try
            {
                if (_token == null)
                {
                    var issued = await PostAsync<JObject>("usertoken/issue", new JObject { ["Username"] = _username, ["Password"] = _password }, SiteHeaders).ConfigureAwait(false);
                    _token = (string)issued["AccessToken"];
                }
            }
            finally
            {
                _tokenLock.Release();
            }
            return SiteHeaders.Append(new KeyValuePair<string, string>("Authorization", _token));
        }

        internal async Task<string[]> GetRequiredClientFieldsAsync()
        {
            var json = await GetAsync<JObject>("client/requiredclientfields", await Headers().ConfigureAwait(false)).ConfigureAwait(false);
            return json["RequiredClientFields"]?.ToObject<string[]>() ?? Array.Empty<string>();
        }

        // By text (name, email or number), by ids, or all; lastModified default means any time.
        internal async Task<ClientsResponse> GetClientsAsync(string searchText, DateTime lastModified, string[] clientIds, int offset, int limit)
        {
            var query = HttpUtility.ParseQueryString("");
            if (!string.IsNullOrEmpty(searchText))
                query["request.searchText"] = searchText;
            foreach (var id in clientIds ?? Array.Empty<string>())
                query.Add("request.clientIds", id);
            if (lastModified != default)
                query["request.lastModifiedDate"] = lastModified.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            query["request.offset"] = offset.ToString(CultureInfo.InvariantCulture);
            query["request.limit"] = limit.ToString(CultureInfo.InvariantCulture);
            return await GetAsync<ClientsResponse>("client/clients?" + query, await Headers().ConfigureAwait(false)).ConfigureAwait(false);
        }

        internal async Task<JObject> AddClientAsync(JObject client)
        {
            var json = await PostAsync<JObject>("client/addclient", client, await Headers().ConfigureAwait(false)).ConfigureAwait(false);
            return (JObject)json["Client"];
        }

        // A phone contact log on the client with the call's summary; returns the new log's id.
        internal async Task<string> AddContactLogAsync(AddressBookRecord record, CallActivityObject call)
        {
            var log = new JObject
            {
                ["ClientId"] = record.Id,
                ["ContactMethod"] = "Phone",
                ["ContactName"] = record.ContactName,
                ["Text"] = call.Subject + Environment.NewLine + call.Description,
            };
            var json = await PostAsync<JObject>("client/addcontactlog", log, await Headers().ConfigureAwait(false)).ConfigureAwait(false);
            return (string)json["Id"];
        }

        internal async Task<RawImage> GetPictureAsync(Uri uri)
        {
            var bytes = await _pictures.GetByteArrayAsync(uri).ConfigureAwait(false);
            return bytes.Length > 0 ? new RawImage(bytes) : null;
        }
    }
}
