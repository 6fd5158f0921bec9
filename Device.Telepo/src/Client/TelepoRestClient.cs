/*
 * Wraps an HTTP JSON API for one user in one domain. Authenticate builds a ticket from User,
 * Domain, Password and AllowedApis, posts it unsigned, and stores the returned token in Token.
 * Every other public call goes through Get or Post, then SendForResultAs, then SendForResult. That
 * path joins BaseUrl and the path, adds the token as the "t" query parameter, sends the request
 * with an Accept header for JSON, and deserializes the body into the requested type. So
 * Authenticate must run first, unless a usable token was given to the constructor.
 */
namespace Device.Telepo.Client
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using System.Web;
    using Newtonsoft.Json;
    using RestDTO;
    using IXRIRIX.Common.Extensions;
    using IXRIRIX.Common.Networking;
    using IXRIRIX.Common.Utils;

    public class TelepoRestClient : IDisposable
    {
        public const string DefaultBaseUrl = "";

        /// <summary>
        /// Shared by every request, so every call asks for JSON replies.
        /// </summary>
        private static readonly Dictionary<string, string> DefaultHeaders =
            DictionaryUtils.CreateStringDictionaryAndAdd("Accept", "application/json");

        private readonly HttpClient _httpClient;
        /// <summary>
        /// True only when the constructor created the HttpClient itself. Dispose checks it so a
        /// client passed in by the caller is never disposed here.
        /// </summary>
        private readonly bool _disposeHttpClient;

        /// <summary>
        /// Creates the Telepo REST API client.
        /// See: https://api.telepo.com/docs/index-2.0.0.html#telepo-webapi-health
        /// </summary>
        /// <param name="token">Signed token</param>
        /// <param name="baseUrl">Base URL of the API</param>
        /// <param name="httpClient">Optional (default is null).</param>
        public TelepoRestClient(string token, string baseUrl, HttpClient httpClient = null)
        {
            this.Token = token;
            this.BaseUrl = baseUrl;

            if (httpClient is null)
            {
                this._httpClient = HttpClientFactory.Default.CreateHttpClient();
                this._disposeHttpClient = true;
            }
            else
            {
                this._httpClient = httpClient;
            }
        }

        /// <summary>
        /// Set by the constructor and replaced by Authenticate. Signed requests read it on each
        /// call.
        /// </summary>
        public string Token { get; private set; }

        public string BaseUrl { get; }

        /// <summary>
        /// Used twice in Authenticate: joined with ":" inside the ticket hash, and sent one by one
        /// as repeated "api" parameters. Changing it changes the ticket.
        /// </summary>
        public string[] AllowedApis { get; set; } =
        {
            "USER",
            "CONTACT",
            "CALL_CONTROL",
            "COMMUNICATION_LOG"
        };

        public string User { get; set; } = "user";

        /// <summary>
        /// Also called Tenant.
        /// </summary>
        public string Domain { get; set; } = "example.com";

        public string Password { get; set; } = "password";

        public string Platform { get; set; } = "other";

        /// <summary>
        /// Builds a signed login ticket and exchanges it for a token. The request is sent with sign
        /// false, because no token exists yet and "t" has to carry the ticket.
        /// </summary>
        public async Task Authenticate()
        {
            // Hashes "user:domain:password" with HashUtils.Md5. For the defaults that input is
            // "user:example.com:password".
            var pass = HashUtils.Md5($"{this.User}:{this.Domain}:{this.Password}");
            // With the default list this gives "USER:CONTACT:CALL_CONTROL:COMMUNICATION_LOG".
            var allowedApis = string.Join(":", this.AllowedApis);
            // Holds "P:", the hash of user, api list and pass joined by ":", then the user and the
            // api list in plain form, all joined by ":".
            var secret = $"P:{HashUtils.Md5($"{this.User}:{allowedApis}:{pass}")}:{this.User}:{allowedApis}";
            // Joins the ToBase64 forms of the domain and of the secret with ".", prefixed by "D".
            var ticket = $"D{this.Domain.ToBase64()}.{secret.ToBase64()}";

            var parameters = new NameValueCollection();
            // NameValueCollection.Add keeps repeated keys, so every API ends up as a separate
            // "api" value.
            foreach (var api in this.AllowedApis)
            {
                parameters.Add("api", api);
            }

            parameters
                .AddInline("platform", this.Platform)
                .AddInline("t", ticket);

            var dto = await this.Post<AuthenticateDto>(
                    $"/api/tickets/{this.Domain}/{this.User}", parameters, false);

            // Later signed calls use this token. A null dto throws here.
            this.Token = dto.Token;
        }

        public Task<CommunicationLogDto> GetCommunicationLog()
        {
            return this.Get<CommunicationLogDto>($"/api/communicationlog/{this.Domain}/{this.User}");
        }

        public Task<CallRemoteListDto> GetCallRemoteList()
        {
            return this.Get<CallRemoteListDto>($"/api/call/remote/{this.Domain}/{this.User}/list");
        }

        public Task<string> Hangup(string callId)
        {
            return this.Post<string>($"/api/call/remote/{this.Domain}/{this.User}/hangup/{callId}");
        }

        /// <summary>
        /// The destination is URL-encoded before it goes in the query, the type becomes a path
        /// segment, and an empty XML call element is posted as the body.
        /// </summary>
        public Task<CallDto> MakeCall(string dest, string type = "desktop")
        {
            return this.Post<CallDto>(
                $"/api/call/remote/{this.Domain}/{this.User}/{type}/call",
                new NameValueCollection
                {
                    { "destination", HttpUtility.UrlEncode(dest) }
                },
                true,
                new StringContent("<call></call>",
                    Encoding.UTF8,
                    "application/xml"));
        }

        /// <summary>
        /// Deserializing into object leaves the reply as an untyped Newtonsoft JSON object.
        /// </summary>
        public Task<object> GetContactList()
        {
            return this.Get<object>($"/api/contacts/list/{this.Domain}/{this.User}");
        }

        /// <summary>
        /// Unlike the other calls, the contact path ends with user@domain, and it asks for version
        /// 2 of the JSON format.
        /// </summary>
        public Task<ContactInfoDto> GetContactInfo()
        {
            return this.Get<ContactInfoDto>($"/api/contacts/info/{this.Domain}/{this.User}@{this.Domain}",
                new NameValueCollection
                {
                    { "jsonver", "2" }
                });
        }

        private Task<T> Post<T>(string path,
            NameValueCollection parameters = null,
            bool sign = true,
            HttpContent body = null)
        {
            return this.SendForResultAs<T>(path, HttpMethod.Post, parameters, sign, body);
        }

        private Task<T> Get<T>(string path,
            NameValueCollection parameters = null,
            bool sign = true)
        {
            return this.SendForResultAs<T>(path, HttpMethod.Get, parameters, sign);
        }

        private async Task<string> SendForResult(
            string path,
            HttpMethod method,
            NameValueCollection parameters = null,
            bool sign = true,
            HttpContent body = null)
        {
            var uri = new UriBuilder(new Uri(new Uri(this.BaseUrl), path));
            var pa = parameters ?? new NameValueCollection();

            // Token is checked with ThrowIfNull before use. The "t" value is written into the
            // caller's collection and replaces any "t" already present.
            if (sign)
            {
                this.Token.ThrowIfNull("Token!");
                pa["t"] = this.Token;
            }

            // Pairs are joined with "=" and "&". A null result becomes an empty query.
            uri.Query = pa.ToKeyValueString("=", "&", true) ?? string.Empty;

            var json = await _httpClient.ExecuteWithHeaders(
                    uri.ToString(),
                    method,
                    DefaultHeaders,
                    body);

            return json;
        }

        private async Task<T> SendForResultAs<T>(
            string path,
            HttpMethod method,
            NameValueCollection parameters = null,
            bool sign = true,
            HttpContent body = null)
        {
            // The whole response body is deserialized as T, so a body that does not match T throws
            // JsonException.
            return JsonConvert.DeserializeObject<T>(
                await this.SendForResult(path, method, parameters, sign, body));
        }

        /// <summary>
        /// Disposes the HttpClient only when this instance created it.
        /// </summary>
        public void Dispose()
        {
            if (this._disposeHttpClient)
            {
                this._httpClient?.Dispose();
            }
        }
    }
}
