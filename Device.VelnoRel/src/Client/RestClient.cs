/*
 * Wraps an HTTP API reached under BaseUri plus "ns-api/". The static Authenticate and RefreshToken
 * methods post to oauth2/token and build a RestClient from the returned tokens, domain and expiry.
 * Every typed instance method funnels through GenericRequestForResultAsString, which puts object,
 * action and format=json in the query string, POSTs with a Bearer header taken from StartupInfo,
 * and returns the body; GenericRequestForResultAsJson deserializes that body into a DTO.
 * UriProvider.BaseUri and StartupInfo.AccessToken are read again on each request, so changing
 * either affects later calls. ResolveDns is a standalone helper that turns SRV records into
 * candidate base URIs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Device.VelnoRel.Client.DTO.Json;
using Heijden.Dns.Portable;
using Heijden.DNS;
using Newtonsoft.Json;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Utils;

namespace Device.VelnoRel.Client
{
    public class RestClient : IDisposable
    {
        /// <summary>
        /// Supplies the server root for requests; RestClient reads BaseUri afresh every time it
        /// builds a URL, so a provider that changes its value moves later calls to another server.
        /// </summary>
        public interface IUriProvider
        {
            string BaseUri { get; }
        }

        public IUriProvider UriProvider { get; }

        readonly HttpClient _httpClient;

        /// <summary>
        /// True only when the constructor created _httpClient itself; Dispose disposes the client
        /// only in that case, leaving a caller-supplied client open for its owner.
        /// </summary>
        readonly bool _disposeHttpClient;

        /// <summary>
        /// authInfo and uriProvider are stored as given with no null checks; a null httpClient
        /// makes the instance create one from HttpClientFactory.Default and take ownership of it.
        /// </summary>
        public RestClient(ClientStartupInfo authInfo, IUriProvider uriProvider, HttpClient httpClient = null)
        {
            UriProvider = uriProvider;
            StartupInfo = authInfo;
            _disposeHttpClient = httpClient == null;
            _httpClient = httpClient ?? HttpClientFactory.Default.CreateHttpClient();
        }

        public ClientStartupInfo StartupInfo { get; }

        public class ClientStartupInfo
        {
            public string AccessToken { get; set; }

            // When refreshing a token, the server sends us how long the token will remain valid.
            public long ExpiresInSeconds { get; set; }

            /// <summary>
            /// Built anew on each access from the current AccessToken, so assigning a new token
            /// changes the Authorization header of every later request; for example, AccessToken
            /// "abc" yields the single entry Authorization = "Bearer abc".
            /// </summary>
            internal Dictionary<string, string> AuthenticationHeader
                => DictionaryUtils.CreateStringDictionaryAndAdd("Authorization", $"Bearer {AccessToken}");

            /// <summary>
            /// Taken from the token response; many typed methods send it as the domain parameter,
            /// and TransferBlind appends it to the transfer destination.
            /// </summary>
            public string Domain { get; set; }

            public string RefreshToken { get; set; }

            /// <summary>
            /// Set from the caller's argument in RefreshToken but from the token response in
            /// Authenticate; no other code in this class reads it.
            /// </summary>
            public string ApiVersion { get; set; }
        }

        /// <summary>
        /// Values sent as the object query parameter of each request.
        /// </summary>
        static class Objects
        {
            public const string Subcriber = "subscriber";
            public const string Call = "call";
            public const string Contact = "contact";
            public const string Cdr2 = "cdr2";
            public const string Device = "device";
            public const string NdpServer = "ndpserver";
            public const string CallQueue = "callqueue";
            public const string Agent = "agent";
            public const string UiConfig = "uiconfig";
        }

        /// <summary>
        /// Values sent as the action query parameter; Hold maps to "hold_term", the counterpart of
        /// HoldOrig's "hold_orig".
        /// </summary>
        static class Actions
        {
            public const string Read = "read";
            public const string Answer = "answer";
            public const string Call = "call";
            public const string Xfer = "xfer";
            public const string Disconnect = "disconnect";
            public const string Hold = "hold_term";
            public const string HoldOrig = "hold_orig";
            public const string Unhold = "unhold";
            public const string Create = "create";
            public const string Update = "update";
            public const string Delete = "delete";
            public const string List = "list";
        }

        /// <summary>
        /// Exchanges a refresh token for new tokens with grant_type refresh_token and returns a new
        /// RestClient built from the response, carrying the caller's apiVersion; the given
        /// httpClient, or the one created here, is passed to that RestClient.
        /// </summary>
        public static async Task<RestClient> RefreshToken(string clientId, string clientSecret, IUriProvider uriProvider, string refreshToken, string apiVersion,
                                                          HttpClient httpClient = null)
        {
            var uri = new Uri(new Uri(uriProvider.BaseUri), "ns-api/").Append("oauth2/token");

            // Records whether the client was created here, so the failure path disposes only a
            // client this method owns and never the caller's.
            var disposeClient = false;
            if (httpClient == null)
            {
                httpClient = HttpClientFactory.Default.CreateHttpClient();
                disposeClient = true;
            }

            try
            {
                var result = await httpClient.PostContentForResultAs<AccessTokenDto>(uri.ToString(), new FormUrlEncodedContent(new Dictionary<string, string>
                                                                                                                              {
                                                                                                                                  {"client_id", clientId},
                                                                                                                                  {"client_secret", clientSecret},
                                                                                                                                  {"grant_type", "refresh_token"},
                                                                                                                                  {"refresh_token", refreshToken}
                                                                                                                              }));

                return new RestClient(new ClientStartupInfo
                                      {
                                          AccessToken = result.AccessToken,
                                          RefreshToken = result.RefreshToken,
                                          Domain = result.Domain,
                                          ExpiresInSeconds = result.ExpiresIn,
                                          ApiVersion = apiVersion
                                      }, uriProvider, httpClient);
            }
            catch
            {
                // On any exception inside the try the locally created client is disposed, and the
                // bare throw rethrows the original exception with its stack trace intact.
                if (disposeClient) httpClient.Dispose();

                throw;
            }
        }

        /// <summary>
        /// Queries dnsServer on port 53 for SRV records of baseUri's host and returns one URI per
        /// record, keeping baseUri's scheme but taking host and port from the record. Returns null,
        /// not an empty list, when the response reports an error or holds no SRV records.
        /// </summary>
        public static async Task<List<string>> ResolveDns(string baseUri, string dnsServer)
        {
            var query = new Resolver(dnsServer, 53);
            var initialUrl = new Uri(baseUri);

            // Queries the dnsServer argument for the SRV records of the base URI's host.
            var dnsResponse = await query.Query(initialUrl.Host, QType.SRV, QClass.IN);

            if (string.IsNullOrEmpty(dnsResponse.Error) && dnsResponse.RecordsSRV.Any())
            {
                var rrs = dnsResponse.RecordsSRV;

                // Lowest PRIORITY first, ties broken by lowest WEIGHT; for example, records
                // (priority 10, weight 5, host a) and (priority 5, weight 50, host b) put b's URI
                // before a's.
                return
                    rrs.OrderBy(it => it.PRIORITY)
                       .ThenBy(it => it.WEIGHT)
                       .Select(s => new UriBuilder(initialUrl.Scheme, s.TARGET, s.PORT).ToString())
                       .ToList();
            }

            return null;
        }

        /// <summary>
        /// Logs in with grant_type password, runs a second multi-factor step when the server asks
        /// for one, and returns a RestClient that creates and owns its own HttpClient; the client
        /// used here for the token calls is disposed when the method ends.
        /// </summary>
        public static async Task<RestClient> Authenticate(string username, string password,
                                                          string clientId, string clientSecret,
                                                          IUriProvider uriProvider,
                                                          Func<Task<string>> mfaProvider)
        {
            var uri = new Uri(new Uri(uriProvider.BaseUri),
                              "ns-api/").Append("oauth2/token");

            using (var httpClient = HttpClientFactory.Default.CreateHttpClient())
            {
                var result = await httpClient.PostContentForResultAs<AccessTokenDto>(uri.ToString(),
                                                                                     new FormUrlEncodedContent(new Dictionary<string, string>
                                                                                                               {
                                                                                                                   {"client_id", clientId},
                                                                                                                   {"client_secret", clientSecret},
                                                                                                                   {"grant_type", "password"},
                                                                                                                   {"username", username},
                                                                                                                   {"password", password}
                                                                                                               }));

                // A non-empty Mfa field in the first response means a second step is required;
                // mfaProvider is invoked only in that case.
                if (!result.Mfa.IsNullOrEmpty())
                {
                    var passCode = await mfaProvider();
                    // A null or empty passcode aborts before any second request is sent.
                    if (passCode.IsNullOrEmpty())
                        throw new InvalidOperationException("Mfa!");

                    try
                    {
                        // The second post reads MfaType, MfaVendor and AccessToken from the first
                        // response, so result must still hold that response here; the assignment
                        // then replaces it with the final tokens.
                        result = await httpClient.PostContentForResultAs<AccessTokenDto>(uri.ToString(),
                                                                                         new FormUrlEncodedContent(new Dictionary<string, string>
                                                                                                                   {
                                                                                                                       {"grant_type", "mfa"},
                                                                                                                       {"ns_id_type", "subscriber"},
                                                                                                                       {"client_id", clientId},
                                                                                                                       {"client_secret", clientSecret},
                                                                                                                       {"mfa_type", result.MfaType},
                                                                                                                       {"mfa_vendor", result.MfaVendor},
                                                                                                                       {"access_token", result.AccessToken},
                                                                                                                       {"passcode", passCode}
                                                                                                                   }));
                    }
                    catch (Exception exc)
                    {
                        // Only failures of the second post are wrapped, with the cause kept as
                        // InnerException; failures of the first post or of mfaProvider propagate
                        // unwrapped.
                        throw new InvalidOperationException("Bad mfa", exc);
                    }
                }


                // ApiVersion comes from the response's Apiversion here; no HttpClient is passed,
                // so the new instance creates and owns one.
                return new RestClient(new ClientStartupInfo
                                      {
                                          AccessToken = result.AccessToken,
                                          RefreshToken = result.RefreshToken,
                                          Domain = result.Domain,
                                          ExpiresInSeconds = result.ExpiresIn,
                                          ApiVersion = result.Apiversion
                                      }, uriProvider);
            }
        }

        /// <summary>
        /// Builds a URL of the form root + "ns-api/?object=…&amp;action=…&amp;format=json", adds
        /// any urlParameters, and POSTs content with the Authorization header; the response body
        /// comes back as a string from PostContentForResultAsString.
        /// </summary>
        public Task<string> GenericRequestForResultAsString(string obj,
                                                            string action,
                                                            HttpContent content,
                                                            IDictionary<string, string> urlParameters = null)
        {
            var b = new UriBuilder(new Uri(new Uri(UriProvider.BaseUri), "ns-api/").ToString());
            // ParseQueryString on an empty string gives an empty collection whose ToString
            // URL-encodes keys and values, so callers pass raw, unescaped values.
            var query = HttpUtility.ParseQueryString(string.Empty);
            query["object"] = obj;
            query["action"] = action;
            query["format"] = "json";

            // urlParameters are applied after the fixed keys, and the indexer replaces existing
            // values, so a key of "object", "action" or "format" overrides them; for example,
            // {format: xml} yields format=xml.
            if (urlParameters != null)
                foreach (var pair in urlParameters)
                    query[pair.Key] = pair.Value;

            b.Query = query.ToString();

            return _httpClient.PostContentForResultAsString(b.ToString(), content, StartupInfo.AuthenticationHeader);
        }

        /// <summary>
        /// The dictionary goes into a form-urlencoded body, not the query string; null sends an
        /// empty form body. No URL parameters are added beyond object, action and format.
        /// </summary>
        public Task<string> GenericRequestForResultAsString(string obj,
                                                            string action,
                                                            IDictionary<string, string> dict = null)
        {
            return GenericRequestForResultAsString(obj,
                                                   action,
                                                   dict == null
                                                       ? new FormUrlEncodedContent(Enumerable.Empty<KeyValuePair<string, string>>())
                                                       : new FormUrlEncodedContent(dict),
                                                   null);
        }

        /// <summary>
        /// Awaits the string body and hands it to DeserializeFromJson&lt;T&gt;; most typed read
        /// methods here ask for an array type.
        /// </summary>
        public async Task<T> GenericRequestForResultAsJson<T>(string obj,
                                                              string action,
                                                              IDictionary<string, string> dict = null)
        {
            var str = await GenericRequestForResultAsString(obj, action, dict);

            return str.DeserializeFromJson<T>();
        }

        /// <summary>
        /// cfgNdpServer is optional and goes through AddInlineIfNotDefault, while AddInline is used
        /// for the required values elsewhere.
        /// </summary>
        public Task<NdpServerDto[]> GetNdpServer(string cfgNdpServer = null)
        {
            return GenericRequestForResultAsJson<NdpServerDto[]>(Objects.NdpServer,
                                                                 Actions.Read,
                                                                 DictionaryUtils.CreateStringDictionary()
                                                                                .AddInlineIfNotDefault("server", cfgNdpServer));
        }

        /// <summary>
        /// domain always comes from StartupInfo; device and queue_name are optional filters passed
        /// through AddInlineIfNotDefault.
        /// </summary>
        public Task<AgentDto[]> ReadAgent(string queue = null, string device = null)
        {
            return GenericRequestForResultAsJson<AgentDto[]>(Objects.Agent,
                                                             Actions.Read,
                                                             DictionaryUtils.CreateStringDictionary()
                                                                            .AddInline("domain", StartupInfo.Domain)
                                                                            .AddInlineIfNotDefault("device", device)
                                                                            .AddInlineIfNotDefault("queue_name", queue));
        }

        /// <summary>
        /// entry_option is optional and toAsQueue is sent as "yes" or "no"; the caller gets a plain
        /// Task, so the response body is not exposed.
        /// </summary>
        public Task UpdateAgentState(string user, string device, string queue, string entryAction,
                                     bool toAsQueue, string entryOption = null)
        {
            return GenericRequestForResultAsString(Objects.Agent,
                                                   "update",
                                                   DictionaryUtils.CreateStringDictionary()
                                                                  .AddInline("domain", StartupInfo.Domain)
                                                                  .AddInline("user", user)
                                                                  .AddInline("queue", queue)
                                                                  .AddInline("device", device)
                                                                  .AddInline("entry_action", entryAction)
                                                                  .AddInlineIfNotDefault("entry_option", entryOption)
                                                                  .AddInline("toAsQueue", toAsQueue ? "yes" : "no"));
        }

        /// <summary>
        /// Unlike the other calls, sends domain, user and config_name in the query string, and the
        /// blob as a UTF-8 text part of a multipart body.
        /// </summary>
        public async Task WriteUiConfig(string user, string configName, string blob)
        {
            using (var content = new MultipartFormDataContent())
            {
                var stringContent = new StringContent(blob, System.Text.Encoding.UTF8, "text/plain");
                // TryAddWithoutValidation sets the part's Content-Disposition directly to name it
                // config_value; its boolean result is not checked.
                stringContent.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=\"config_value\"");

                content.Add(stringContent);

                // Awaited inside the using block because the multipart content is disposed when
                // the block ends; returning the task unawaited would dispose the content while the
                // request might still be sending it.
                await GenericRequestForResultAsString(Objects.UiConfig,
                                                      "update",
                                                      content,
                                                      DictionaryUtils.CreateStringDictionary()
                                                                     .AddInline("domain", StartupInfo.Domain)
                                                                     .AddInline("user", user)
                                                                     .AddInline("config_name", configName));
            }
        }

        /// <summary>
        /// Read counterpart of WriteUiConfig, but its parameters travel in the form body through
        /// the dictionary overload.
        /// </summary>
        public Task<ConfigDto[]> ReadUiConfig(string user, string configName)
        {
            return GenericRequestForResultAsJson<ConfigDto[]>(Objects.UiConfig,
                                                              Actions.Read,
                                                              DictionaryUtils.CreateStringDictionary()
                                                                             .AddInline("domain", StartupInfo.Domain)
                                                                             .AddInline("user", user)
                                                                             .AddInline("config_name", configName));
        }

        /// <summary>
        /// Uses the domain argument rather than StartupInfo.Domain; device is an optional filter.
        /// </summary>
        public Task<DeviceDto[]> GetDevices(string user, string domain, string device = null)
        {
            return GenericRequestForResultAsJson<DeviceDto[]>(Objects.Device,
                                                              Actions.Read,
                                                              DictionaryUtils.CreateStringDictionary()
                                                                             .AddInline("domain", domain)
                                                                             .AddInline("user", user)
                                                                             .AddInlineIfNotDefault("device", device));
        }

        /// <summary>
        /// Same domain handling as GetDevices, with device required.
        /// </summary>
        public Task CreateDevice(string user, string domain, string device)
        {
            return GenericRequestForResultAsString(Objects.Device,
                                                   Actions.Create,
                                                   DictionaryUtils.CreateStringDictionary()
                                                                  .AddInline("domain", domain)
                                                                  .AddInline("user", user)
                                                                  .AddInline("device", device));
        }

        /// <summary>
        /// Uses the list action rather than read, scoped to the session domain.
        /// </summary>
        public Task<CallQueueDto[]> GetCallQueue()
        {
            return GenericRequestForResultAsJson<CallQueueDto[]>(Objects.CallQueue,
                                                                 Actions.List,
                                                                 DictionaryUtils.CreateStringDictionary()
                                                                                .AddInline("domain", StartupInfo.Domain));
        }

        /// <summary>
        /// uid is user@domain. Both dates are reduced to their calendar day and sent with a fixed
        /// 00:00:00 time, so any time of day in startDate or endDate is ignored; limit is sent as
        /// its decimal string.
        /// </summary>
        public Task<Cdr2Dto[]> GetCdr2(string user,
                                       string domain,
                                       DateTime startDate,
                                       DateTime endDate,
                                       int limit)
        {
            return GenericRequestForResultAsJson<Cdr2Dto[]>(Objects.Cdr2,
                                                            Actions.Read,
                                                            DictionaryUtils.CreateStringDictionary()
                                                                           .AddInline("uid", user + "@" + domain)
                                                                           .AddInline("domain", domain)
                                                                           .AddInline("start_date", string.Format("{0:yyyy-MM-dd} 00:00:00", startDate))
                                                                           .AddInline("end_date", string.Format("{0:yyyy-MM-dd} 00:00:00", endDate))
                                                                           .AddInline("limit", limit.ToString()));
        }

        /// <summary>
        /// contact_id goes through AddInlineIfNotDefault, unlike domain and user.
        /// </summary>
        public Task DeleteContact(string user, string contactId)
        {
            return GenericRequestForResultAsString(Objects.Contact,
                                                   Actions.Delete,
                                                   DictionaryUtils.CreateStringDictionary()
                                                                  .AddInline("domain", StartupInfo.Domain)
                                                                  .AddInline("user", user)
                                                                  .AddInlineIfNotDefault("contact_id", contactId));
        }

        /// <summary>
        /// A null or empty contactId selects create; any other value selects update and is also
        /// sent as contact_id. For example, contactId null gives action create with no contact_id,
        /// while "42" gives update with contact_id=42. Phone, email and fax fields go through
        /// AddInlineIfNotDefault.
        /// </summary>
        public Task<ContactDto> CreateOrUpdateContact(string user, string fn, string ln,
                                                      string homePhone = null, string cellPhone = null, string workPhone = null,
                                                      string email = null, string fax = null, string contactId = null)
        {
            return GenericRequestForResultAsJson<ContactDto>(Objects.Contact,
                                                             contactId.IsNullOrEmpty() ? Actions.Create : Actions.Update,
                                                             DictionaryUtils.CreateStringDictionary()
                                                                            .AddInline("domain", StartupInfo.Domain)
                                                                            .AddInline("user", user)
                                                                            .AddInline("first_name", fn)
                                                                            .AddInline("last_name", ln)
                                                                            .AddInlineIfNotDefault("home_phone", homePhone)
                                                                            .AddInlineIfNotDefault("cell_phone", cellPhone)
                                                                            .AddInlineIfNotDefault("work_phone", workPhone)
                                                                            .AddInlineIfNotDefault("email", email)
                                                                            .AddInlineIfNotDefault("fax", fax)
                                                                            .AddInlineIfNotDefault("contact_id", contactId));
        }

        /// <summary>
        /// includeDomain is sent as "yes" or "no" and defaults to yes.
        /// </summary>
        public Task<ContactDto[]> ReadContacts(string user, bool includeDomain = true)
        {
            return GenericRequestForResultAsJson<ContactDto[]>(Objects.Contact,
                                                               Actions.Read,
                                                               DictionaryUtils.CreateStringDictionary()
                                                                              .AddInline("domain", StartupInfo.Domain)
                                                                              .AddInline("includeDomain", includeDomain ? "yes" : "no")
                                                                              .AddInline("user", user));
        }

        /// <summary>
        /// Sends only login; no domain parameter is added.
        /// </summary>
        public Task<SubscriberDto[]> GetSubscriber(string login)
        {
            return GenericRequestForResultAsJson<SubscriberDto[]>(Objects.Subcriber,
                                                                  Actions.Read,
                                                                  DictionaryUtils.CreateStringDictionary()
                                                                                 .AddInline("login", login));
        }

        /// <summary>
        /// uid is userId@domain, destination is the bare userId, and auto is fixed to yes.
        /// </summary>
        public Task Answer(string callId, string userId, string domain)
        {
            return GenericRequestForResultAsString(Objects.Call,
                                                   Actions.Answer,
                                                   DictionaryUtils.CreateStringDictionary()
                                                                  .AddInline("callid", callId)
                                                                  .AddInline("uid", userId + "@" + domain)
                                                                  .AddInline("auto", "yes")
                                                                  .AddInline("destination", userId));
        }

        public Task Hangup(string callId, string userId, string domain)
        {
            return GenericRequestForResultAsString(Objects.Call,
                                                   Actions.Disconnect,
                                                   DictionaryUtils.CreateStringDictionary()
                                                                  .AddInline("callid", callId)
                                                                  .AddInline("uid", userId + "@" + domain));
        }

        /// <summary>
        /// holdOrig true sends hold_orig; false sends hold_term.
        /// </summary>
        public Task Hold(string callId, string userId, string domain, bool holdOrig)
        {
            return GenericRequestForResultAsString(Objects.Call,
                                                   holdOrig ? Actions.HoldOrig : Actions.Hold,
                                                   DictionaryUtils.CreateStringDictionary()
                                                                  .AddInline("callid", callId)
                                                                  .AddInline("uid", userId + "@" + domain));
        }

        public Task Unhold(string callId, string userId, string domain)
        {
            return GenericRequestForResultAsString(Objects.Call,
                                                   Actions.Unhold,
                                                   DictionaryUtils.CreateStringDictionary()
                                                                  .AddInline("callid", callId)
                                                                  .AddInline("uid", userId + "@" + domain));
        }

        /// <summary>
        /// destination is sipDestinationWithoutDomain passed through AddPrefix with "sip:" and a
        /// case-insensitive comparison, then joined with "@" and StartupInfo.Domain; the domain
        /// argument only forms uid.
        /// </summary>
        public Task TransferBlind(string callId, string userId, string domain, string sipDestinationWithoutDomain)
        {
            return GenericRequestForResultAsString(Objects.Call,
                                                   Actions.Xfer,
                                                   DictionaryUtils.CreateStringDictionary()
                                                                  .AddInline("callid", callId)
                                                                  .AddInline("uid", $"{userId}@{domain}")
                                                                  .AddInline("destination",
                                                                             $"{sipDestinationWithoutDomain.AddPrefix("sip:", StringComparison.OrdinalIgnoreCase)}@{StartupInfo.Domain}"));
        }

        /// <summary>
        /// Uses the xfer action with the held call as callid, heldHost as hostname and the consult
        /// call as dest_sessionId, instead of a destination.
        /// </summary>
        public Task TransferComplete(string heldCallId, string heldHost, string consultCallId, string userId, string domain)
        {
            return GenericRequestForResultAsString(Objects.Call,
                                                   Actions.Xfer,
                                                   DictionaryUtils.CreateStringDictionary()
                                                                  .AddInline("callid", heldCallId)
                                                                  .AddInline("uid", userId + "@" + domain)
                                                                  .AddInline("hostname", heldHost)
                                                                  .AddInline("dest_sessionId", consultCallId));
        }

        /// <summary>
        /// A null or empty origination defaults to sip:user@domain; for example, user "100" and
        /// domain "d" give "sip:100@d". dst is sent both as cbani and as destination.
        /// </summary>
        public Task MakeCall(string user, string origination, string domain, string callId, string dst)
        {
            if (origination.IsNullOrEmpty())
                origination = $"sip:{user}@{domain}";

            return GenericRequestForResultAsString(Objects.Call,
                                                   Actions.Call,
                                                   DictionaryUtils.CreateStringDictionary()
                                                                  .AddInline("origination", origination)
                                                                  .AddInline("callid", callId)
                                                                  .AddInline("uid", user + "@" + domain)
                                                                  .AddInline("auto", "yes")
                                                                  .AddInline("cbani", dst)
                                                                  .AddInline("destination", dst));
        }

        #region IDisposable and co.

        /// <summary>
        /// Disposes only a client this instance created; a client passed to the constructor stays
        /// open.
        /// </summary>
        public void Dispose()
        {
            if (_disposeHttpClient)
                _httpClient?.Dispose();
        }

        #endregion
    }
}
