/*
 * Wraps an HttpClient for the service's REST API. Login exchanges an MSAL access token for a
 * session ID and nonce, then returns a client holding them. Each later call goes through
 * ExecuteMethod, which builds the URL from BaseUrl and sends the session as a JSESSIONID cookie.
 * ExecuteMethod uses PUT when there is a body and GET otherwise, and parses the reply into a
 * JObject, which ExecuteMethodAs converts to the requested DTO. Disposal releases the HttpClient
 * only when this instance was told it owns it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Http;
using System.Threading.Tasks;
using Device.Daldevan.Client.DTO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Extensions;

namespace Device.Daldevan.Client
{
    public class DaldevanRestClient : IDisposable
    {
        private readonly bool _disposeHttpClient;
        private readonly HttpClient _client;

        public string BaseUrl { get; }

        /// <summary>
        /// Login builds a client this way after a successful sign-in.
        /// </summary>
        public DaldevanRestClient(HttpClient client,
            string baseUrl, string sessionId, string nonce, bool disposeHttpClient)
        {
            BaseUrl = baseUrl;
            _disposeHttpClient = disposeHttpClient;
            _client = client;
            SessionId = sessionId;
            Nonce = nonce;
        }


        public static async Task<DaldevanRestClient> Login(HttpClient client, string baseUrl, string msalToken,
            bool allowConcurrentConnections = true, bool disposeHttpClient = false)
        {
            var headers = new Dictionary<string, string>
            {
                {"x-msal-access-token", msalToken}
            };

            // The "x-sc" header is sent only when concurrent connections are allowed, which is the
            // default.
            if (allowConcurrentConnections) headers["x-sc"] = "i";

            // The path is appended to baseUrl as text, so any path already in baseUrl is kept,
            // unlike ExecuteMethod, which replaces it.
            var res =
                await client.GetForResultAsString(baseUrl + "/CCS/API/v1/login?includeNonce=true", headers);
            var login = JObject.Parse(res);
            var session = login.Value<string>("sessionID");
            // A reply lacking sessionID or nonce, or holding an empty one, ends the login with an
            // exception instead of returning a client with no session.
            if (session.IsNullOrEmpty())
                throw new InvalidOperationException("SessionID is missing");

            var nonce = login.Value<string>("nonce");
            if (nonce.IsNullOrEmpty())
                throw new InvalidOperationException("Nonce is missing");

            return new DaldevanRestClient(client, baseUrl, session, nonce, disposeHttpClient);
        }

        public string SessionId { get; }

        public string Nonce { get; }


        public static class DeviceTypeFilters
        {
            public const string ExtensionEndpoint = "20-29";
            public const string GroupSuper = "40-55";
        }

        /// <summary>
        /// Names for the deviceFields list; they match the JSON keys in DevicePartitionDto.Item.
        /// </summary>
        public static class DeviceFields
        {
            public const string TelSysUsername = nameof(TelSysUsername);
            public const string IdOnTelSys = "IDOnTelSys";
            public const string IdOnTelSysDivision = "IDOnTelSysDivision";
        }

        public static class CurrentUserFields
        {
            public const string TelSysUserProfile = nameof(TelSysUserProfile);
        }

        public Task<DevicePartitionDto> GetDevicePartition(string telSysId, string partitionId, string deviceTypeFilter, string[] deviceFields,
            bool monitoredOnly = false)
        {
            // The deviceFields are joined with commas, e.g. {"TelSysUsername","IDOnTelSys"}
            // becomes "TelSysUsername,IDOnTelSys", and a null array makes string.Join throw.
            // monitoredOnly is sent in lower case, "false" by default.
            return this.ExecuteMethodAs<DevicePartitionDto>("/CCS/API/v1/internal/telsys/" + telSysId + "/partition/" + partitionId + "/device",
                new NameValueCollection().AddInline("deviceTypeFilter", deviceTypeFilter)
                    .AddInline("deviceFields", string.Join(",", deviceFields)).AddInline("monitoredOnly",
                        monitoredOnly.ToString().ToLower()));
        }

        public Task UpdateIntegratorClientSettings(Dictionary<string, string> settings)
        {

            // The settings are nested under a "global" key, so {"a":"1"} is sent as
            // {"global":{"a":"1"}}; passing a body makes ExecuteMethod use PUT.
            var a = new { global = settings };
            var json = a.SerializeToJson(Formatting.None);
            return ExecuteMethod("/CCS/API/v1/internal/integratorClient/settings", null, new StringContent(json, System.Text.Encoding.UTF8, "application/json"));
        }

        public Task<Dictionary<string, string>> GetIntegratorClientSettings()
        {
            return this.ExecuteMethodAs<Dictionary<string, string>>("/CCS/API/v1/internal/integratorClient/settings");
        }

        public Task<Dictionary<string, string>> GetIntegratorClientPolicies()
        {
            return this.ExecuteMethodAs<Dictionary<string, string>>("/CCS/API/v1/internal/integratorClient/policies");
        }

        public Task<CrmConfigDto> GetInternalCrmConfigs()
        {
            return this.ExecuteMethodAs<CrmConfigDto>("/CCS/API/v1/internal/crm/configs");
        }

        public Task<CurrentUserDto> GetCurrentUser(string[] userFields = null)
        {
            // When userFields is null no query string is sent at all.
            NameValueCollection queryString = null;
            if (userFields != null)
            {
                queryString = new NameValueCollection().AddInline("userFields", string.Join(",", userFields));
            }
            return this.ExecuteMethodAs<CurrentUserDto>("/CCS/API/v1/currentUser", queryString);
        }

        /// <summary>
        /// An empty reply becomes an empty JObject, which converts to an object with default values
        /// rather than null.
        /// </summary>
        private async Task<T> ExecuteMethodAs<T>(string path, NameValueCollection query = null)
        {
            var j = await ExecuteMethod(path, query);
            var res = j.ToObject<T>();
            if (res == null) throw new InvalidOperationException("Bad json");
            return res;
        }

        private async Task<JObject> ExecuteMethod(string path, NameValueCollection query = null, HttpContent body = null)
        {
            // Setting Path replaces any path in BaseUrl, so each path passed here is resolved from
            // the host root.
            var uriBuilder = new UriBuilder(BaseUrl)
            {
                Path = path
            };

            if (query != null && query.Count > 0)
                uriBuilder.Query = query.XamarinSafeQueryToString();

            var url = uriBuilder.ToString();

            // Every request is authenticated by the session ID from Login, sent as a cookie.
            var headers = new Dictionary<string, string> {{"Cookie", "JSESSIONID=" + SessionId}};

            string str;
            if (body != null)
            {
                str = await _client.PutContentForResultAsString(url, body, headers);
            }
            else
            {
                str = await _client.GetForResultAsString(url, headers);
            }
            // A null or empty body yields an empty JObject instead of a parse error.
            return str.IsNullOrEmpty() ? new JObject() : JObject.Parse(str);
        }

        public void Dispose()
        {
            // The HttpClient is left alone unless this instance was created with disposeHttpClient
            // true.
            if (_disposeHttpClient)
                _client.Dispose();
        }
    }
}
