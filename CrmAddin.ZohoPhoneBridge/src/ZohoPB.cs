/*
 * Connects a telephony host to the Zoho PhoneBridge service over OAuth, in both directions. Load
 * reads the settings and stored tokens and builds an OAuth client. It then registers this addin
 * with PhoneBridge and exposes local POST routes under zoho/ for click-to-dial and call control.
 * Host events and click-to-dial requests go into one blocking queue, and a single background
 * thread drains it. Each change to the call list is reconciled against _phoneBridgeData and
 * reported to PhoneBridge as a call notification. Unload withdraws the registrations and completes
 * the queue so the worker thread exits. Dispose then releases the HTTP and OAuth clients.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.ZohoPhoneBridge.CRMDataContracts;
using Newtonsoft.Json.Linq;
using IXRIRIX.AddinHost;
using IXRIRIX.AddinHost.Models;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Models;

namespace CrmAddin.ZohoPhoneBridge
{
    [CrmAddinDescription(
        Author = "Jane Doe",
        Description = AddinDescription,
        WithEvents = true)]
    public sealed class ZohoPB : CrmAddinBase, IDisposable
    {
        private const string AddinDescription = "Zoho PhoneBridge";

        /// <summary>
        /// Parsed serverinfo JSON, shared by every instance and fetched at most once after a
        /// successful download; if the download throws, it stays null and the next call tries
        /// again.
        /// </summary>
        private static JObject _accountServers;

        /// <summary>
        /// Fallback client credentials, used by InitializeOAuthAsync only when the settings carry
        /// no ClientId or ClientSecret of their own.
        /// </summary>
        internal const string OAuthClientId = "YOUR_ZOHO_CLIENT_ID";
        internal const string OAuthSecret = "YOUR_ZOHO_CLIENT_SECRET";
        internal const string OAuthScope = "PhoneBridge.call.log";
        /// <summary>
        /// Sent as the redirect URI in both the code exchange and the refresh, so it has to match
        /// the URI used when the authorization code was issued.
        /// </summary>
        internal const string OAuthRedirect = "http://localhost";

        /// <summary>
        /// One record per call currently in the host's call list, matched by Call.Id during
        /// reconciliation and by CallRef for incoming call-control requests.
        /// </summary>
        private readonly List<PhoneBridgeCallData> _phoneBridgeData;
        /// <summary>
        /// Ids returned by MakeCall for click-to-dial calls that have not yet shown up in a
        /// calls-changed event; each id is removed once its call is first seen or dropped.
        /// </summary>
        private readonly List<string> _clickToDialCallIds;
        /// <summary>
        /// Can be null; in that case Load creates no event queue or worker thread, so there are no
        /// call notifications.
        /// </summary>
        private readonly IAddinHost _telephony;

        internal ZohoPBSettings Settings { get; private set; }

        private HttpClient _refreshHttpClient;
        internal OAuthClient OAuth { get; private set; }

        /// <summary>
        /// Resolves the regional accounts host for a location key by looking it up under
        /// "locations" in the cached serverinfo document. An unknown or missing location falls back
        /// to the default accounts host, so token endpoints are always built from some host.
        /// </summary>
        internal static async Task<string> GetAccountServerAsync(string location)
        {
            if (null == _accountServers)
            {
                using (var http = HttpClientFactory.Default.CreateHttpClient(handler => new HttpClientLoggingHandler2(
                              handler, requestLog => DataLogger.Log("ZohoPBServerInfoClient", DataDirection.Sent, requestLog),
                              responseLog => DataLogger.Log("ZohoPBServerInfoClient", DataDirection.Received, responseLog))))
                {
                    _accountServers = JObject.Parse(await http.GetStringAsync("https://accounts.zoho.com/oauth/serverinfo").ConfigureAwait(false));
                }
            }
            var server = (string)_accountServers?["locations"]?[location];
            return server ?? "https://accounts.zoho.com";
        }

        /// <summary>
        /// Exchanges an authorization code for tokens at the region's token endpoint. It uses the
        /// settings' client id and secret exactly as given, without the constant fallbacks that
        /// InitializeOAuthAsync applies. The result is returned unchanged, and the log only records
        /// whether any token JSON came back.
        /// </summary>
        internal static async Task<OAuthResult> RequestTokens(ZohoPBSettings settings, string code)
        {
            var accounts = await GetAccountServerAsync(settings.Location).ConfigureAwait(false);
            var oauthParams = new OAuthParams
            {
                RedirectUri = OAuthRedirect,
                TokenUri = accounts + "/oauth/v2/token",
                ClientId = settings.ClientId,
                ClientSecret = settings.ClientSecret,
                GrantType = "authorization_code",
            };

            var nameValues = oauthParams.CreateExchangeTokenParameters(code);
            var tokenResult = await OAuthProvider.Default.RequestAccessToken(nameValues, oauthParams.TokenUri, false, false).ConfigureAwait(false);
            Logger.Trace(null == tokenResult?.Json ? "Received no tokens." : "Received tokens.");

            return tokenResult;
        }

        /// <summary>
        /// Refreshes the tokens using the refresh token parsed from the JSON string stored in
        /// settings.Tokens. That string therefore has to hold a previously saved token response.
        /// </summary>
        internal static async Task<OAuthResult> RefreshTokens(ZohoPBSettings settings)
        {
            var accounts = await GetAccountServerAsync(settings.Location).ConfigureAwait(false);
            var oauthParams = new OAuthParams
            {
                TokenUri = accounts + "/oauth/v2/token",
                ClientId = settings.ClientId,
                ClientSecret = settings.ClientSecret,
                RedirectUri = OAuthRedirect,
            };
            var tokens = new OAuthResult(null, JObject.Parse(settings.Tokens), null);
            return await OAuthProvider.Default.RequestRefreshToken(oauthParams, tokens.RefreshToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Only stores dependencies and creates the empty call lists; network work and event wiring
        /// wait until Load.
        /// </summary>
        public ZohoPB(string id, IWebServerExtensibility webServer, IAddinHost telephony) : base(id)
        {
            _telephony = telephony;
            _httpServer = webServer;
            _phoneBridgeData = new List<PhoneBridgeCallData>();
            _clickToDialCallIds = new List<string>();
        }

        public override ICrmConfiguration CreateConfiguration() => new ZohoPBConfig(this);

        public override string Description => AddinDescription;

        /// <summary>
        /// Builds a UTF-8 text response; when no status is passed, the status defaults to 400.
        /// </summary>
        private static PreparedHttpResponse ResponseFromString(string content, string contentType = "text/plain", HttpStatusCode statusCode = HttpStatusCode.BadRequest) => new PreparedHttpResponse(
                statusCode, contentType, System.Text.Encoding.UTF8.GetBytes(content), System.Text.Encoding.UTF8);

        /// <summary>
        /// Handles the callbacks PhoneBridge makes to the routes registered in EnablePhoneBridge.
        /// Only POST requests under /zoho/ are accepted. The action is the last path segment, so
        /// "/zoho/hold" gives "hold". Every action except clicktodial needs the form field
        /// callrefid to match a tracked call that has a host UniqueId. Failures inside the handling
        /// return 500 with the exception message, and only exceptions outside that block are
        /// rethrown.
        /// </summary>
        private async Task<PreparedHttpResponse> ProcessRequest(PreparedHttpRequest request)
        {
            try
            {
                if (!(request.Path.StartsWith("/zoho/", StringComparison.OrdinalIgnoreCase)
                        && request.Method.Equals("POST", StringComparison.OrdinalIgnoreCase)))
                {
                    Logger.Warning($"{request.Method} {request.Path} is not implemented.");
                    return new PreparedHttpResponse(HttpStatusCode.NotImplemented);
                }
                try
                {
                    var body = request.GetBodyAsFormData();
                    var callRefId = body["callrefid"];
                    // An absent or empty callrefid leaves call null, which is fine for clicktodial
                    // and gives a 404 for any other action.
                    PhoneBridgeCallData call = string.IsNullOrEmpty(callRefId) ? null : _phoneBridgeData.FirstOrDefault(c => c.CallRef.Equals(callRefId, StringComparison.Ordinal));

                    var action = request.Path.Substring(request.Path.LastIndexOf('/') + 1);
                    if (action.Equals("clicktodial", StringComparison.Ordinal))
                    {
                        var toNumber = body["tonumber"];
                        try
                        {
                            // Click-to-dial does not dial here; it queues a MakeCallRequest event,
                            // and the worker thread picks it up and calls DoMakeCallAsync. The 200
                            // reply therefore only means the request was queued.
                            Telephony_Event(request, new AddinHostEventEventArgs(
                                ZohoClickToDialRequestEventModel.CreateFromToNumber(toNumber)));
                        }
                        catch (Exception ex)
                        {
                            Logger.Exception(ex);
                            // If queueing fails, PhoneBridge is told right away, with the agent's
                            // own number as the caller, or "Agent" when there is none.
                            await ClickToDialErrorAsync(_telephony.OwnerContactInt?.Number?.Tel
                                    ?? "Agent", toNumber, "notavailable", ex.Message)
                                .ConfigureAwait(false);
                            return ResponseFromString(ex.ToString(), statusCode: HttpStatusCode.InternalServerError);
                        }
                    }
                    else if (null == call)
                    {
                        return ResponseFromString($"Could not find call with callrefid of '{callRefId}'.", statusCode: HttpStatusCode.NotFound);
                    }
                    else if (string.IsNullOrEmpty(call.Call?.UniqueId))
                    {
                        return ResponseFromString($"Call with callrefid of '{callRefId}' has no merged call unique id.",
                            statusCode: HttpStatusCode.InternalServerError);
                    }
                    else if (action.Equals("answer", StringComparison.Ordinal))
                    {
                        Logger.Debug($"DoCallAction(Answer,\"{call?.Call?.UniqueId}\",\"\")");
                        await _telephony.DoCallAction(CallAction.Answer, call?.Call?.UniqueId, "", consultCallId: null, emitOnly: false).ConfigureAwait(false);
                    }
                    else if (action.Equals("hungup", StringComparison.Ordinal))
                    {
                        Logger.Debug($"DoCallAction(Hangup,\"{call?.Call?.UniqueId}\",\"\")");
                        await _telephony.DoCallAction(CallAction.Hangup, call?.Call?.UniqueId, "", consultCallId: null, emitOnly: false).ConfigureAwait(false);
                    }
                    else if (action.Equals("hold", StringComparison.Ordinal))
                    {
                        Logger.Debug($"DoCallAction(Hold,\"{call?.Call?.UniqueId}\",\"\")");
                        await _telephony.DoCallAction(CallAction.Hold, call?.Call?.UniqueId, "", consultCallId: null, emitOnly: false).ConfigureAwait(false);
                    }
                    else if (action.Equals("unhold", StringComparison.Ordinal))
                    {
                        Logger.Debug($"DoCallAction(Unhold,\"{call?.Call?.UniqueId}\",\"\")");
                        await _telephony.DoCallAction(CallAction.Unhold, call?.Call?.UniqueId, "", consultCallId: null, emitOnly: false).ConfigureAwait(false);
                    }
                    else if (action.Equals("keypress", StringComparison.Ordinal))
                    {
                        // The digit and keys form fields are concatenated, so the digits to send
                        // can arrive in either one.
                        var keyssent = body["digit"] + body["keys"];
                        Logger.Debug($"DoCallAction(SendDigits,\"{call?.Call?.UniqueId}\",\"{keyssent}\")");
                        await _telephony.DoCallAction(CallAction.SendDigits, call?.Call?.UniqueId, keyssent, consultCallId: null, emitOnly: false).ConfigureAwait(false);
                    }
                    else
                    {
                        // Any other action segment is answered with 501.
                        Logger.Warning($"'{action}' is not implemented.");
                        return new PreparedHttpResponse(HttpStatusCode.NotImplemented);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                    return ResponseFromString(ex.Message, statusCode: HttpStatusCode.InternalServerError);
                }
                return new PreparedHttpResponse(HttpStatusCode.OK);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                throw;
            }
        }

        private readonly IWebServerExtensibility _httpServer;
        /// <summary>
        /// Null until EnablePhoneBridge runs; its base address ends in "/phonebridge/v3/", so
        /// relative paths such as "callnotify" resolve beneath it.
        /// </summary>
        private HttpClient _phoneBridge;

        /// <summary>
        /// Registers with PhoneBridge in this order: integrate, then the click-to-dial callback
        /// URI, then one callback URI per call-control action. Each step throws if PhoneBridge
        /// answers with an error, which makes Load fail. The local route is registered before any
        /// callback URI is announced, so PhoneBridge can reach the addin as soon as it learns the
        /// URIs. The API host comes from the api_domain field of the current tokens, so OAuth must
        /// already be initialised.
        /// </summary>
        private async Task EnablePhoneBridge()
        {
            // A handler created by an earlier call is disposed before it is replaced, so calling
            // this again leaves only one client.
            _phoneBridge?.Dispose();
            _phoneBridge = HttpClientFactory.Default.CreateHttpClient(CreatePhoneBridgeHandler);
            _phoneBridge.BaseAddress = new Uri(OAuth.Tokens.Json["api_domain"] + "/phonebridge/v3/");
            using (var content = new StringContent(""))
            {
                await LogPhoneBridgeResult(await _phoneBridge.PostAsync("integrate", content).ConfigureAwait(false), true)
                    .ConfigureAwait(false);
            }

            _httpServer.RegisterHttpRoute("/zoho/.*", new DelegateHttpRouteHandler(ProcessRequest, "POST"));

            // register with zoho for click-to-dial popup
            var httpsBaseUri = new Uri(_httpServer?.BaseUris?.FirstOrDefault(u => u.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                        ?? _httpServer?.BaseUris?.FirstOrDefault() ?? throw new InvalidOperationException("HTTP server does not have any base URIs"))
                    .PathAndQuery;
            if (httpsBaseUri.Contains("?"))
            {
                httpsBaseUri = httpsBaseUri.Substring(0, httpsBaseUri.IndexOf('?'));
            }
            if (!httpsBaseUri.EndsWith("/", StringComparison.Ordinal))
            {
                httpsBaseUri += "/";
            }
            httpsBaseUri += "zoho/";

            // Uses the same base URI as above, preferring https, so scheme, host and port match
            // the path just built; only Path is replaced afterwards.
            var builder = new UriBuilder(_httpServer?.BaseUris?.FirstOrDefault(u => u.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    ?? _httpServer?.BaseUris?.FirstOrDefault())
            {
                Path = httpsBaseUri + "clicktodial"
            };
            Logger.Debug($"Registering for click-to-dial on {builder.Uri}");

            using (var content = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("clicktodialuri", builder.ToString())
            }))
            {
                await LogPhoneBridgeResult(await _phoneBridge.PostAsync("clicktodial", content).ConfigureAwait(false), true)
                    .ConfigureAwait(false);
            }

            // register for call control
            Logger.Debug($"Registering for call control on {builder.Uri}[action]");
            var nameValues = new List<KeyValuePair<string, string>>();
            foreach (var action in new[] { "answer", "hungup", "mute", "unmute", "hold", "unhold", "keypress" })
            {
                // The builder is reused, so each action overwrites the path. For example "hold"
                // produces a form field "holduri" pointing at .../zoho/hold.
                builder.Path = httpsBaseUri + action;
                nameValues.Add(new KeyValuePair<string, string>(action + "uri", builder.ToString()));
            }
            using (var content = new FormUrlEncodedContent(nameValues))
            {
                await LogPhoneBridgeResult(await _phoneBridge.PostAsync("callcontrol", content).ConfigureAwait(false), true)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Reads the response body and parses it when the media type is exactly application/json,
        /// then logs it at debug level on success and at error level on failure. When throwOnError
        /// is set and the status is not successful, it throws with the JSON "message" field if
        /// there is one, or otherwise with the full logged text.
        /// </summary>
        private static async Task LogPhoneBridgeResult(HttpResponseMessage response, bool throwOnError = false)
        {
            var message = $"{response.RequestMessage?.RequestUri} returned ";
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            JObject json = null;
            if ("application/json".Equals(response?.Content?.Headers?.ContentType?.MediaType, StringComparison.Ordinal))
            {
                json = JObject.Parse(content);
                message += json;
            }
            else
            {
                message += content;
            }
            if (response.IsSuccessStatusCode)
            {
                Logger.Debug(message);
            }
            else
            {
                Logger.Error(message);
                if (throwOnError) throw new Exception((string)json?["message"] ?? message);
            }
        }

        /// <summary>
        /// Passed to OAuthClient as the test for a stale access token. A 401 always counts. A 400
        /// counts only when its JSON body has a "code" equal to invalid_token, ignoring case. Every
        /// other response returns false.
        /// </summary>
        internal static async Task<bool> IsRefreshRequiredAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            if (HttpStatusCode.Unauthorized == response.StatusCode) return true;

            if (HttpStatusCode.BadRequest == response.StatusCode)
            {
                if (response.Content.Headers.ContentType.MediaType == "application/json")
                {
                    // check for invalid token code
                    var content = JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                    if ("invalid_token".Equals((string)content["code"], StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The order matters. Settings are loaded first, and without stored tokens the addin
        /// refuses to load. OAuth is then built from those tokens, because EnablePhoneBridge needs
        /// both the api_domain value and the authorizing handler. The queue is created before
        /// Telephony_Event is subscribed, so no host event arrives without somewhere to go.
        /// </summary>
        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);

            if (string.IsNullOrEmpty(Settings.Tokens))
            {
                throw new ArgumentException("Configuration is required");
            }

            await InitializeOAuthAsync().ConfigureAwait(false);

            await UpgradeSettingsAsync().ConfigureAwait(false);

            await EnablePhoneBridge().ConfigureAwait(false);

            if (null != _telephony)
            {
                _events = new BlockingCollection<AddinHostEventEventArgs>();
                // A dedicated background thread, so a stuck PhoneBridge call cannot keep the
                // process alive, and so queued events are handled one at a time in arrival order.
                var t = new Thread(SynchronousEventHandler)
                {
                    IsBackground = true
                };
                t.Start();
                _telephony.Event += Telephony_Event;
            }
        }

        /// <summary>
        /// With no storage, fresh default settings are used instead of loading from the store.
        /// </summary>
        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (null == storage)
            {
                Settings = new ZohoPBSettings();
            }
            else
            {
                Settings = await ZohoPBSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        private async Task InitializeOAuthAsync()
        {
            // The authorize and token endpoints both come from the regional accounts host resolved
            // for Settings.Location.
            var accounts = await GetAccountServerAsync(Settings.Location).ConfigureAwait(false);
            var tokens = new OAuthResult(null, JObject.Parse(Settings.Tokens), null);
            OAuth = new OAuthClient(this.GetDescription(), this.GetIcons(), IsRefreshRequiredAsync)
            {
                AuthorizationEndpoint = new Uri(accounts + "/oauth/v2/authorize"),
                ClientId = Settings.ClientId ?? OAuthClientId,
                ClientSecret = Settings.ClientSecret ?? OAuthSecret,
                GrantType = "authorization_code",
                ResponseMethod = OAuthResponseMethod.Query,
                TokenEndpoint = new Uri(accounts + "/oauth/v2/token"),
                Tokens = tokens,
                ExpiresInMilliseconds = false,
            };
            // persist the tokens (including refresh) on change
            OAuth.TokensChanged += async (sender, e) => { Settings.Tokens = OAuth.Tokens.Json.ToString(); await Settings.Save().ConfigureAwait(false); };
        }

        /// <summary>
        /// Raises any version below 1 to 1 and saves; settings already at version 1 or higher are
        /// left alone, so repeated loads do nothing.
        /// </summary>
        private async Task UpgradeSettingsAsync()
        {
            if (1 > Settings.Version)
            {
                Logger.Info("Upgrading settings");
                Settings.Version = 1;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        #region events from host

        /// <summary>
        /// Wraps a dialled number as a MakeCallRequest event so that click-to-dial requests share
        /// the host event queue; the worker thread recognises them by this type.
        /// </summary>
        internal class ZohoClickToDialRequestEventModel : EventModel<MakeCallRequestModel>
        {
            internal static ZohoClickToDialRequestEventModel CreateFromToNumber(string toNumber) =>
                new ZohoClickToDialRequestEventModel(new MakeCallRequestModel(toNumber));

            private ZohoClickToDialRequestEventModel(MakeCallRequestModel r)
                : base(EventType.MakeCallRequest)
            {
                Payload = r;
            }
        }

        /// <summary>
        /// Runs until the queue is completed and empty. Async work is blocked on, so each event
        /// finishes before the next one starts, and the call lists are only reconciled here, one
        /// event at a time. Take throws InvalidOperationException once adding is complete and
        /// nothing is left, and ObjectDisposedException derives from it, so both end the loop.
        /// After Dispose, _events is null and the loop condition is false.
        /// </summary>
        private void SynchronousEventHandler()
        {
            while (_events?.IsCompleted == false)
            {
                try
                {
                    var t = _events.Take();
                    if (t.Event is ZohoClickToDialRequestEventModel r)
                    {
                        DoMakeCallAsync(r.Payload.Tel).GetAwaiter().GetResult();
                    }
                    else if (t.Event.Payload is CallsChangedEventModel.CallsChangedModel m)
                    {
                        ProcessChangedCallsAsync(m).GetAwaiter().GetResult();
                    };
                }
                catch (InvalidOperationException) { break; }
                catch (OperationCanceledException) { break; }
                catch (Exception ex) { Logger.Exception(ex); }
            }
        }

        /// <summary>
        /// Mark and sweep against the host's full call snapshot. Every record is first marked
        /// invalid. Calls in the snapshot are then revalidated or created, and each gets a
        /// notification. Records still invalid are no longer in the host's list. Example: records A
        /// and B with snapshot B and C means B is updated, C is added, and A gets a final
        /// notification and is removed.
        /// </summary>
        private async Task ProcessChangedCallsAsync(CallsChangedEventModel.CallsChangedModel callsChanged)
        {
            foreach (var phonebridgeCall in _phoneBridgeData)
            {
                phonebridgeCall.IsValid = false;
            }

            foreach (var mergedCall in callsChanged.Calls)
            {
                var callData = _phoneBridgeData.FirstOrDefault(zc => zc.Call.Id.Equals(mergedCall.Id, StringComparison.Ordinal));
                if (null == callData)
                {
                    callData = new PhoneBridgeCallData(mergedCall);
                    // A click-to-dial call is recognised the first time its id appears, and the
                    // pending id is used up then, so only that call record carries the flag.
                    if (_clickToDialCallIds.Contains(mergedCall.Id))
                    {
                        callData.IsClickToDialCall = true;
                        _clickToDialCallIds.Remove(mergedCall.Id);
                    }
                    _phoneBridgeData.Add(callData);
                }
                else
                {
                    callData.IsValid = true;
                    callData.Call = mergedCall;
                }

                await CallNotifyAsync(callData).ConfigureAwait(false);

            }
            // The sweep works on a copied list, so removing records from _phoneBridgeData does not
            // disturb the loop.
            var invalidCalls = _phoneBridgeData.Where(pb => !pb.IsValid).ToList();
            for (var i = invalidCalls.Count; 0 < i; i--)
            {
                var invalidCall = invalidCalls[i - 1];
                // A click-to-dial call that disappears without ever being dialled is reported to
                // PhoneBridge as a click-to-dial failure before its final notification.
                if (invalidCall.IsClickToDialCall && !invalidCall.IsDialed)
                {
                    await ClickToDialErrorAsync(invalidCall.CallerTel, invalidCall.CalledTel, invalidCall.PhoneBridgeState, "The call could not be made.").ConfigureAwait(false);
                }
                await CallNotifyAsync(invalidCall).ConfigureAwait(false);

                _phoneBridgeData.Remove(invalidCall);
                if (_clickToDialCallIds.Contains(invalidCall.Call.Id))
                {
                    _clickToDialCallIds.Remove(invalidCall.Call.Id);
                }
            }
        }

        /// <summary>
        /// Dials through the host. A returned call id is remembered, so that when the call later
        /// appears in a calls-changed event it is marked as click-to-dial. An empty result or an
        /// exception is reported to PhoneBridge with the agent's number, or "Agent", as the caller.
        /// </summary>
        private async Task DoMakeCallAsync(string destination)
        {
            try
            {
                var call = await _telephony.MakeCall(destination, false).ConfigureAwait(false);
                if (!string.IsNullOrEmpty(call?.Id))
                {
                    _clickToDialCallIds.Add(call.Id);
                }
                else
                {
                    await ClickToDialErrorAsync(_telephony.OwnerContactInt?.Number?.Tel ?? "Agent", destination, "notavailable",
                            "The call could not be made at this time.")
                        .ConfigureAwait(false);
                }
            }
            catch (Exception exc)
            {
                await ClickToDialErrorAsync(_telephony.OwnerContactInt?.Number?.Tel ?? "Agent", destination, "notavailable", exc.Message)
                    .ConfigureAwait(false);
            }
        }

        private BlockingCollection<AddinHostEventEventArgs> _events;

        /// <summary>
        /// Also used directly by ProcessRequest for click-to-dial. Events arriving before the queue
        /// exists or after CompleteAdding are dropped with a debug message. An Add that races with
        /// CompleteAdding throws InvalidOperationException, which is caught here.
        /// </summary>
        private void Telephony_Event(object sender, AddinHostEventEventArgs e)
        {
            try
            {
                if (!_events?.IsAddingCompleted ?? false) _events?.Add(e);
                else Logger.Debug("Not adding telephony event, addin is unloading");
            }
            catch (InvalidOperationException)
            {
                Logger.Debug("Failed to add telephony event, addin is unloading");
            }
        }

        #endregion

        #region agent call notifications to PhoneBridge

        /// <summary>
        /// GetNotifyData decides what gets sent, and an empty set sends nothing. Failures are only
        /// logged, so one failed notification does not stop reconciliation of the remaining calls.
        /// The response status is not checked.
        /// </summary>
        private async Task CallNotifyAsync(PhoneBridgeCallData callData)
        {
            try
            {
                var body = callData.GetNotifyData();
                if (!body.Any()) return;

                Logger.Info($"Notifying PhoneBridge of {callData.PhoneBridgeState} call");
                using (var content = new FormUrlEncodedContent(body))
                {
                    await _phoneBridge.PostAsync("callnotify", content).ConfigureAwait(false);
                }
            }
            catch (Exception exc)
            {
                Logger.Exception(exc);
            }
        }

        /// <summary>
        /// Reports a failed click-to-dial to PhoneBridge as the form fields from, to, code and
        /// message. Any exception is logged and swallowed, so the error reporting never throws.
        /// </summary>
        private async Task ClickToDialErrorAsync(string callerTel, string calledTel, string reason, string message)
        {
            try
            {
                var parameters = new Dictionary<string, string>
                {
                    ["from"] = callerTel,
                    ["to"] = calledTel,
                    ["code"] = reason,
                    ["message"] = message
                };
                using (var content = new FormUrlEncodedContent(parameters))
                {
                    await _phoneBridge.PostAsync("clicktodialerror", content).ConfigureAwait(false);
                }
            }
            catch (Exception exc)
            {
                Logger.Exception(exc);
            }
        }

        #endregion

        /// <summary>
        /// Registrations are withdrawn only when EnablePhoneBridge got as far as setting a base
        /// address. Errors are logged without throwing, so unloading continues. Completing the
        /// queue lets the worker thread leave its loop, and the events still pending are cleared.
        /// </summary>
        public override async Task Unload()
        {
            //unload from Zoho PhoneBridge
            if (null != _phoneBridge?.BaseAddress)
            {
                await LogPhoneBridgeResult(await _phoneBridge.DeleteAsync("clicktodial").ConfigureAwait(false), false).ConfigureAwait(false);
                await LogPhoneBridgeResult(await _phoneBridge.DeleteAsync("callcontrol").ConfigureAwait(false), false).ConfigureAwait(false);
            }

            if (null != _telephony)
            {
                _telephony.Event -= Telephony_Event;
                _events?.CompleteAdding();
                _events?.Clear();
            }
        }

        #region dispose
        private bool disposedValue = false;

        /// <summary>
        /// Runs once, guarded by disposedValue. Disposing the queue and setting it to null also
        /// stops a worker still in its loop.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _events?.Dispose();
                    _events = null;

                    _refreshHttpClient?.Dispose();
                    _refreshHttpClient = null;

                    _phoneBridge?.Dispose();
                    _phoneBridge = null;

                    OAuth?.Dispose();
                    OAuth = null;
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion dispose

        /// <summary>
        /// Handler chain for the PhoneBridge client: the authorizing handler wraps the logging
        /// handler, which wraps the platform handler. The access token comes from OAuth, so OAuth
        /// must be set before EnablePhoneBridge creates the client.
        /// </summary>
        private HttpMessageHandler CreatePhoneBridgeHandler(HttpClientHandler hch) => new AuthorizingHandler(
                CreateLoggingHttpHandler(hch),
                OAuth.RetryRequired,
                OAuth.GetAccessTokenAsync);
    }
}
