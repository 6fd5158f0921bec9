/*
 * Wraps an XML call-control and user-service API over HTTP, deriving an actions base and an events
 * base from a server URL and sending every call through one request pipeline. InitializeWith is
 * the intended entry point: it builds a client, resolves DNS via Initialize, runs a caller's first
 * request and, when the server answers with a redirect, rebuilds the client against the new host
 * and retries. Each typed operation builds a relative path, mostly under "user/{Username}", and
 * goes through RequestAsync or RequestAsAsync. Those methods serialize XML payloads, build the
 * message in CreateMessage and map failures to exceptions. Streaming requests use a separate
 * client with no timeout that shares a cookie container with the events client. The Request and
 * Response events expose printed traffic to listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using System.Runtime.CompilerServices;
using Device.Xsi.Client.EventArgs;
using System.Net;

namespace Device.Xsi.Client.Http
{
    
    public class XsiHttpClient : IDisposable
    {

        /// <summary>
        /// Client for action requests. The constructor turns auto-redirect off, sets a 15-second
        /// timeout and Connection: close, and does not give it _sharedCookies.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Client for long-lived streaming requests. It has an infinite timeout and shares
        /// _sharedCookies with the events client, so cookies stored by either are visible to the
        /// other.
        /// </summary>
        private readonly HttpClient _streamingHttpClient;
        /// <summary>
        /// Client for ordinary requests whose type equals Events. Like the actions client it has
        /// redirects off and closes connections, but it uses the shared cookie container.
        /// </summary>
        private readonly HttpClient _eventsHttpClient;
        /// <summary>
        /// When true, RequestAsync resolves a redirect target and resends the request there; when
        /// false it throws RedirectException. InitializeWith sets it to false so that redirects
        /// reach its retry loop.
        /// </summary>
        public bool FollowRedirect { get; set; } = true;
        /// <summary>
        /// This and SecondaryApplicationId default to a fresh GUID per instance; InitializeWith
        /// replaces them only when a nonempty id is passed.
        /// </summary>
        public string PrimaryApplicationId { get; set; } = Guid.NewGuid().ToString();
        public string SecondaryApplicationId { get; set; } = Guid.NewGuid().ToString();
        /// <summary>
        /// Interpolated into almost every request path and into Basic credentials, so it must be
        /// set before any request is sent.
        /// </summary>
        public string Username { get; set; }
        /// <summary>
        /// Carries an exception as event data.
        /// </summary>
        public class ErrorEventArgs : System.EventArgs
        {
            public Exception Error { get; set; }
        }

        /// <summary>
        /// Builds a client for the given credentials and servers, runs func against it and returns
        /// func's result together with the client, which the caller then owns and must dispose. It
        /// makes up to maxRedirects + 1 attempts. With the default of 2, two redirects can be
        /// followed, and a redirect on the third attempt ends in a General
        /// AuthoritiveFailureException. A redirect raised by Initialize or by any request inside
        /// func triggers another attempt.
        /// </summary>
        public static async Task<Tuple<T, XsiHttpClient>> InitializeWith<T>(Func<XsiHttpClient, Task<T>> func, string username, string password, string accessToken, string server, string eventsServer = null, string userAgent = null, int maxRedirects = 2, string primaryAppId = null, string secondaryAppId = null, string path = null)
        {
            for (var i = 0; i <= maxRedirects; i++)
            {
                // Redirects are turned off here so that a 3xx surfaces as RedirectException and is
                // handled by this loop rather than followed inside RequestAsync.
                var xsi = new XsiHttpClient(server, eventsServer, path)
                {
                    Username = username,
                    Password = password,
                    AccessToken = accessToken,
                    FollowRedirect = false,
                    UserAgent = userAgent
                };

                if (!primaryAppId.IsNullOrEmpty())
                    xsi.PrimaryApplicationId = primaryAppId;

                if (!secondaryAppId.IsNullOrEmpty())
                    xsi.SecondaryApplicationId = secondaryAppId;

                try
                {
                    // Endpoints must be resolved before func runs, because CreateMessage reads
                    // ActionsEndpoint and EventsEndpoint.
                    await xsi.Initialize();

                    var profile = await func(xsi);

                    return new Tuple<T, XsiHttpClient>(profile, xsi);
                }
                catch (Exception e) when (e is RedirectException)
                {
                    // Captured before server is overwritten, so the events host can be compared
                    // with the host that issued the redirect.
                    var oldUri = server;

                    var re = e as RedirectException;
                    var old = xsi;
                    // Only the scheme and authority of the redirect target are kept; the path is
                    // replaced by the old client's Actions segment.
                    var nu = new Uri(re.NewUrl);
                    var actionUri = new UriBuilder(nu);

                    actionUri.Path = old.Actions;
                    server = actionUri.ToString();

                    // A separately configured events server follows the redirect only when it was
                    // on the same host as the old actions server. An events server on another
                    // host, or none at all, is left unchanged.
                    if (!eventsServer.IsNullOrEmpty() && new Uri(eventsServer).Host.Equals(new Uri(oldUri).Host, StringComparison.OrdinalIgnoreCase))
                    {
                        actionUri.Path = old.Events;
                        eventsServer = actionUri.ToString();
                    }

                    // The redirected client is discarded; the next loop pass builds a fresh one
                    // for the new server.
                    xsi.Dispose();
                }
                catch
                {
                    // Any other failure disposes this attempt's client before rethrowing, so the
                    // client does not outlive a failed Initialize or func.
                    xsi.Dispose();
                    throw;
                }
            }

            // Reached only when every attempt was redirected.
            throw new AuthoritiveFailureException(AuthoritiveFailureException.FailureType.General, null);
        }

        private XsiHttpClient(string server, string eventsServer = null, string path = null)
        {
            // A leading slash is added so the path both sets the base URI path and matches the
            // start of the server's absolute path when it is stripped below.
            if (!path.IsNullOrEmpty() && !path.StartsWith("/"))
                path = "/" + path;

            var host = new Uri(server).GetLeftPart().ToLower();

            var actionUri = new UriBuilder(host);

            actionUri.Path = path;

            // Holds the lowercased left part of server plus the optional path; CreateMessage
            // appends request paths to it.
            ActionsBaseUri = new Uri(actionUri.ToString());

            Actions = (new Uri(server).AbsolutePath).StripPrefix(path ?? string.Empty, StringComparison.OrdinalIgnoreCase).StripPrefix("/", StringComparison.OrdinalIgnoreCase);

            // A server URL with no path beyond the optional prefix falls back to a fixed default
            // actions segment.
            if (String.IsNullOrEmpty(Actions))
                Actions = "com.broadsoft.xsi-actions";

            if (eventsServer.IsNullOrEmpty())
            {
                // The replacement applies to the whole base URI string, so any "actions" in the
                // host or path is changed too.
                EventsBaseUri = new Uri(ActionsBaseUri.ToString().Replace("actions", "events"));
                Events = Actions.Replace("actions", "events");
            }
            else
            {
                var evUri = new Uri(eventsServer);
                // Events takes only the events server's path, without stripping the path argument.
                // IsCustomEventsUrl then makes event requests go to this host name rather than to
                // a resolved address.
                EventsBaseUri = new Uri(evUri.GetLeftPart().ToLower());
                Events = evUri.AbsolutePath.StripPrefix("/", StringComparison.OrdinalIgnoreCase);
                if (string.IsNullOrEmpty(Events))
                    Events = "com.broadsoft.xsi-events";
                IsCustomEventsUrl = true;
            }

            // Auto-redirect is disabled so that RequestAsync sees 3xx responses and can either
            // follow them itself or throw RedirectException.
            _httpClient = IXRIRIX.Common.Networking.HttpClientFactory.Default.CreateHttpClient(handler =>
            {
                handler.AllowAutoRedirect = false;

                return handler;
            });
            _httpClient.Timeout = TimeSpan.FromSeconds(DefaultTimeout);
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
            // Connection: close makes every action request open a new connection.
            _httpClient.DefaultRequestHeaders.ConnectionClose = true;

            _eventsHttpClient = IXRIRIX.Common.Networking.HttpClientFactory.Default.CreateHttpClient(handler =>
            {
                handler.AllowAutoRedirect = false;
                handler.UseCookies = true;
                // _sharedCookies is set by a field initializer, so it already exists when this
                // lambda runs inside the constructor body.
                handler.CookieContainer = _sharedCookies;

                return handler;
            });
            _eventsHttpClient.Timeout = TimeSpan.FromSeconds(DefaultTimeout);
            _eventsHttpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
            _eventsHttpClient.DefaultRequestHeaders.ConnectionClose = true;

            // Only cookies are configured on this handler; StreamingRequestAsync still treats any
            // 3xx it receives as a redirect.
            _streamingHttpClient = IXRIRIX.Common.Networking.HttpClientFactory.Default.CreateHttpClient(handler =>
            {
                handler.UseCookies = true;
                handler.CookieContainer = _sharedCookies;

                return handler;
            });
            _streamingHttpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
            // A timeout of -1 milliseconds means infinite, so HttpClient never cuts off an open
            // stream.
            _streamingHttpClient.Timeout = TimeSpan.FromMilliseconds(-1);
        }

        private readonly CookieContainer _sharedCookies = new CookieContainer();

        /// <summary>
        /// Inserted after the type segment of every request path, e.g.
        /// "/x-actions/v2.0/user/u1/calls".
        /// </summary>
        private const string Version = "v2.0";
        /// <summary>
        /// In seconds; applies to the actions and events clients only.
        /// </summary>
        private const int DefaultTimeout = 15;
        /// <summary>
        /// Replaces the leading slash of a streaming request path, so the events segment sits under
        /// this prefix.
        /// </summary>
        private const string StreamingUrlPart = "/com.broadsoft.async/";

        /// <summary>
        /// True only when the constructor received an explicit events server.
        /// </summary>
        public bool IsCustomEventsUrl { get; }

        /// <summary>
        /// Pairs ActionsBaseUri with one address resolved for its host. It is null until Initialize
        /// completes.
        /// </summary>
        public Tuple<Uri, IPAddress> ActionsEndpoint
        {
            get;
            private set;
        }

        /// <summary>
        /// Same as ActionsEndpoint, but for the events host. Unless a custom events URL is set, its
        /// address becomes the target host for events and streaming requests.
        /// </summary>
        public Tuple<Uri, IPAddress> EventsEndpoint
        {
            get;
            private set;
        }

        /// <summary>
        /// When nonempty, it is sent as a Bearer token and Username/Password are not used for
        /// authorization.
        /// </summary>
        public string AccessToken { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Path segment after the host that names the actions service. RequestAsync routes any type
        /// not equal to Events to the actions endpoint.
        /// </summary>
        public string Actions { get; }

        public string Events { get; }

        public string UserAgent { get; set; }

        public Uri ActionsBaseUri
        {
            get;
        }

        public Uri EventsBaseUri
        {
            get;
        }

        /// <summary>
        /// Resolves both hosts in parallel. Results come back in argument order, so index 0 belongs
        /// to actions and index 1 to events. Calling it again re-resolves and may pick different
        /// addresses.
        /// </summary>
        public async Task Initialize()
        {
            var tasks = await Task.WhenAll(ResolveDns(ActionsBaseUri), ResolveDns(EventsBaseUri));

            EventsEndpoint = new Tuple<Uri, IPAddress>(EventsBaseUri, tasks[1]);
            ActionsEndpoint = new Tuple<Uri, IPAddress>(ActionsBaseUri, tasks[0]);
        }
        /// <summary>
        /// Each channel gets a new random channel-set id unless the overload taking an explicit id
        /// is used.
        /// </summary>
        public XsiHttpChannel CreateChannel()
        {
            return CreateChannel(Guid.NewGuid().ToString());
        }

        public XsiHttpChannel CreateChannel(string channelSetId)
        {
            return new XsiHttpChannel(channelSetId, this);
        }

        /// <summary>
        /// A PUT with the serialized endpoint as the XML body.
        /// </summary>
        public Task SetPreferredEndpoint(PreferredAnswerEndpoint e)
        {
            return RequestAsync(HttpMethod.Put,
                Actions,
                $"user/{Username}/profile/endpointsettings/preferredanswerendpoint", e.SerializeToXml());
        }

        public Task Talk(string callId)
        {
            return RequestAsync(HttpMethod.Put,
                Actions,
                $"user/{Username}/calls/{callId}/Talk");
        }

        /// <summary>
        /// Both call ids go in the body, held call first, while the path carries only the consult
        /// call id.
        /// </summary>
        public Task Conference(string heldCallId, string consultCallId)
        {
            var p = new Conference
            {
                conferenceParticipantList = new[]
                {
                    new ConferenceParticipant
                    {
                        callId = heldCallId
                    },
                    new ConferenceParticipant
                    {
                        callId = consultCallId
                    }
                }
            };

            return RequestAsync(HttpMethod.Post,
                Actions,
                $"user/{Username}/calls/Conference/{consultCallId}", p.SerializeToXml());
        }

        public Task SetCallForwardingNoAnswer(CallForwardingNoAnswer payload)
        {
            return RequestAsync(HttpMethod.Put,
                Actions,
                $"user/{Username}/services/callforwardingnoanswer", payload.SerializeToXml());
        }


        public Task SavePersonalRecord(Personal p)
        {
            return RequestAsync(HttpMethod.Post,
                Actions,
                $"user/{Username}/directories/personal", p.SerializeToXml());
        }

        /// <summary>
        /// The id is percent-escaped because it forms a whole path segment.
        /// </summary>
        public Task DeletePersonalRecord(string id)
        {
            return RequestAsync(HttpMethod.Delete,
                Actions,
                $"user/{Username}/directories/personal/{Uri.EscapeDataString(id)}");
        }

        public Task<Personal> GetPersonalDirectories(int startZeroBased = 0, int count = 1000, Dictionary<string, string> filter = null)
        {
            return GetDirectories<Personal>("personal", startZeroBased, count, filter);
        }

        public Task<EnterpriseCommon> GetEnterpriseCommonDirectories(int startZeroBased = 0, int count = 1000, Dictionary<string, string> filter = null)
        {
            return GetDirectories<EnterpriseCommon>("enterprisecommon", startZeroBased, count, filter);
        }

        public Task<GroupCommon> GetGroupCommonDirectories(int startZeroBased = 0, int count = 1000, Dictionary<string, string> filter = null)
        {
            return GetDirectories<GroupCommon>("groupcommon", startZeroBased, count, filter);
        }

        public Task<Enterprise> GetEnterpriseDirectories(int startZeroBased = 0, int count = 1000, Dictionary<string, string> filter = null)
        {
            return GetDirectories<Enterprise>("enterprise", startZeroBased, count, filter);
        }

        public Task<Group> GetGroupDirectories(int startZeroBased = 0, int count = 1000, Dictionary<string, string> filter = null)
        {
            return GetDirectories<Group>("group", startZeroBased, count, filter);
        }

        /// <summary>
        /// The server's start index is one-based, so the zero-based argument is shifted: start 0
        /// and count 50 produce "start=1&amp;results=50". Filter pairs are appended verbatim after
        /// these, e.g. "...?start=1&amp;results=50&amp;k=v".
        /// </summary>
        public Task<T> GetDirectories<T>(string mode, int startZeroBased = 0, int count = 1000, Dictionary<string, string> filter = null)
        {
            var additionalParams = new List<string>
            {
                $"start={startZeroBased + 1}",
                $"results={count}"
            };

            filter?.ForEach(f => additionalParams.Add(f.Key + "=" + f.Value));

            var name = $"user/{Username}/directories/{mode}?{string.Join("&", additionalParams)}";

            return RequestAsAsync<string, T>(HttpMethod.Get, Actions, name);
        }


        /// <summary>
        /// HttpUtility.UrlEncode turns spaces into '+' and escapes reserved characters, so an
        /// address containing '+' or '&amp;' stays a single query value.
        /// </summary>
        public Task BlindTransfer(string callId, string address)
        {
            return RequestAsync(HttpMethod.Put, Actions,
                $"user/{Username}/calls/{callId}/BlindTransfer?address={System.Web.HttpUtility.UrlEncode(address)}");
        }

        public Task ConsultTransfer(string heldCallId, string consultCallId)
        {
            return RequestAsync(HttpMethod.Put, Actions, $"user/{Username}/calls/{heldCallId}/ConsultTransfer/{consultCallId}");
        }

        public Task TransmitDtmf(string callId, string dtmf)
        {
            return RequestAsync(HttpMethod.Put, Actions, $"user/{Username}/calls/{callId}/TransmitDTMF?PlayDTMF={System.Web.HttpUtility.UrlEncode(dtmf)}");
        }

        public Task Hangup(string callId)
        {
            return RequestAsync(HttpMethod.Delete, Actions, $"user/{Username}/calls/{callId}");
        }

        /// <summary>
        /// With a null or empty callId, the code is set through a path without a call segment.
        /// </summary>
        public Task SetDispositionCode(string outcome, string callId = null)
        {


            var url = callId.IsNullOrEmpty() ? $"user/{Username}/calls/dispositioncode/{outcome}" : $"user/{Username}/calls/{callId}/dispositioncode/{outcome}";

            return RequestAsync(HttpMethod.Put, Actions, url);
        }

        public Task Hold(string callId)
        {
            return RequestAsync(HttpMethod.Put, Actions, $"user/{Username}/calls/{callId}/Hold");
        }

        public Task<CallLogs> GetCallLogs()
        {
            var url = $"user/{Username}/directories/calllogs";

            return RequestAsAsync<string, CallLogs>(HttpMethod.Get, Actions, url);
        }
        internal Task PauseRecording(string callId)
        {
            return RequestAsync(HttpMethod.Put, Actions, $"user/{Username}/calls/{callId}/pauseRecording");
        }

        internal Task ResumeRecording(string callId)
        {
            return RequestAsync(HttpMethod.Put, Actions, $"user/{Username}/calls/{callId}/resumeRecording");
        }
        /// <summary>
        /// Uses the given user id rather than Username, so it can read another user's calls.
        /// </summary>
        public Task<Calls> GetCalls(string userId)
        {
            return RequestAsAsync<string, Calls>(HttpMethod.Get, Actions, $"user/{userId}/calls");
        }

        public Task<Supervisors> GetSupervisors()
        {
            return RequestAsAsync<string, Supervisors>(HttpMethod.Get,
                Actions,
                $"user/{Username}/directories/supervisors");
        }

        /// <summary>
        /// The enterprise id is appended without encoding.
        /// </summary>
        public Task<ACDAgentUnavailableCodes> GetEnterpriseUnavailableCodes(string groupId, string entId)
        {
            return RequestAsAsync<string, ACDAgentUnavailableCodes>(HttpMethod.Get,
                Actions,
                $"group/{groupId}/services/callcenter/unavailablecodes?enterpriseId={entId}");
        }

        public Task<ACDAgentUnavailableCodes> GetServiceProviderUnavailableCodes(string groupId, string serviceProviderId)
        {
            return RequestAsAsync<string, ACDAgentUnavailableCodes>(HttpMethod.Get, Actions,
                $"group/{groupId}/services/callcenter/unavailablecodes?serviceProviderId={serviceProviderId}");
        }

       
        public Task<ACDCallDispostionCodes> GetDispositionCodes(string serviceUserId)
        {
            return RequestAsAsync<string, ACDCallDispostionCodes>(HttpMethod.Get, Actions, $"callcenter/{serviceUserId}/profile/dispositioncodes");
        }

        public Task<ACDDNIS> GetAcdDnis(string serviceUserId)
        {
            return RequestAsAsync<string, ACDDNIS>(HttpMethod.Get, Actions, $"callcenter/{serviceUserId}/profile/dnis");
        }

        /// <summary>
        /// A POST with no body; the response text is deserialized as a string and discarded.
        /// </summary>
        public Task RequestAssistance()
        {
            return RequestAsAsync<string, string>(HttpMethod.Post, Actions, $"user/{Username}/calls/escalate");
        }

        public Task СallCenterRequest(CallCenter payload)
        {
            var p = payload.SerializeToXml();
            return RequestAsync(HttpMethod.Put, Actions,
                $"user/{Username}/services/callcenter", p);
        }

        /// <summary>
        /// An explicit location takes priority over origin. The location value itself is appended
        /// without encoding; only the addresses are encoded. With no location and a nonempty
        /// origin, a fixed location name is sent with origin as its address; with neither, only the
        /// destination is sent.
        /// </summary>
        public Task<CallStartInfo> MakeCall(string destination, string location, string locationAddress, string origin = null)
        {
            var url = $"user/{Username}/calls/new?address={System.Web.HttpUtility.UrlEncode(destination)}";

            if (!location.IsNullOrEmpty())
                url += $"&location={location}&locationAddress={System.Web.HttpUtility.UrlEncode(locationAddress)}";
            else if (!string.IsNullOrEmpty(origin))
                url += $"&location=BroadworksAnywhere&locationAddress={System.Web.HttpUtility.UrlEncode(origin)}";

            return RequestAsAsync<string, CallStartInfo>(HttpMethod.Post, Actions, url);
        }

        public Task<CallStartInfo> DirectedCallPickup(string destination)
        {
            return RequestAsAsync<string, CallStartInfo>(HttpMethod.Post, Actions, $"user/{Username}/calls/DirectedCallPickup?address={System.Web.HttpUtility.UrlEncode(destination)}");
        }


        public Task PostBusyLampField(BusyLampField blf)
        {
            return RequestAsync(HttpMethod.Put, Actions, $"user/{Username}/services/busylampfield", blf.SerializeToXml());
        }

        public Task<BusyLampField> GetBusyLampField()
        {
            return RequestAsAsync<string, BusyLampField>(HttpMethod.Get, Actions, $"user/{Username}/services/busylampfield");
        }
        /// <summary>
        /// The payload object is serialized to XML and sent with PUT to the service given by name.
        /// </summary>
        public Task UpdateService(string name, object payload)
        {
            var p = payload.SerializeToXml();
            return RequestAsync(HttpMethod.Put, Actions, $"user/{Username}/services/{name}", p);
        }

        public Task ChangePassword(string oldPassword, string newPassword)
        {
            var payload = new Portal
            {
                newPassword = newPassword,
                oldPassword = oldPassword
            };
            return RequestAsync(HttpMethod.Put, Actions, $"user/{Username}/profile/password/portal", payload.SerializeToXml());
        }

        /// <summary>
        /// name is formatted into the path through its string form, so any object can be passed.
        /// </summary>
        public Task AddService(object name, object payload)
        {
            var p = payload.SerializeToXml();
            return RequestAsync(HttpMethod.Post, Actions, $"user/{Username}/services/{name}", p);
        }

        public Task DeleteService(string xsiName)
        {
            return RequestAsync(HttpMethod.Delete, Actions, $"user/{Username}/services/{xsiName}");
        }

        /// <summary>
        /// Deserializes with typeof(T), so the cast back to T matches the object that was produced.
        /// </summary>
        public async Task<T> FetchServiceAs<T>(string name)
        {
            return (T)await FetchService(name, typeof(T));
        }

        public Task<object> FetchService(string name, Type responseType)
        {
            return RequestAsAsync(HttpMethod.Get, Actions, $"user/{Username}/services/{name}", null, responseType);
        }

        public Task<Services> GetServices()
        {
            return RequestAsAsync<string, Services>(HttpMethod.Get, Actions, $"user/{Username}/services");
        }

        public Task<Versions> GetVersions()
        {
            return RequestAsAsync<string, Versions>(HttpMethod.Get, Actions, $"versions");
        }

        /// <summary>
        /// Logs the request but not the response.
        /// </summary>
        public Task<AccessDevices1> GetDeviceProfile()
        {
            return RequestAsAsync<string, AccessDevices1>(HttpMethod.Get, Actions, $"user/{Username}/profile/device", null, true, true, false);
        }

        public Task<Profile> GetUserProfile()
        {
            return RequestAsAsync<string, Profile>(HttpMethod.Get, Actions, $"user/{Username}/profile");
        }

        /// <summary>
        /// Sends to the events endpoint under the streaming prefix and returns once response
        /// headers arrive, leaving the body unread so the caller can consume the stream. The caller
        /// owns the returned response and must dispose it. A 3xx always throws RedirectException
        /// and is never followed. Other failures throw HttpResponseException directly, without the
        /// wrapping that RequestAsync applies.
        /// </summary>
        public async Task<HttpResponseMessage> StreamingRequestAsync(HttpMethod method, string type, string name, string payload, bool auth = true)
        {
            // Required by CreateMessage's out parameter and not used further here.
            string cookie;

            var msg = CreateMessage(EventsEndpoint, method, type, name, out cookie, payload, true, auth);

            // The request is printed only when a listener is attached.
            if (Request != null)
            {
                var printed = await msg.Print(true);
                Request(this, new HttpDataEventArgs(printed));
            }

            var response = await _streamingHttpClient.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead);

            if (!response.IsSuccessStatusCode)
            {
                if ((int)response.StatusCode >= 300 &&
                    (int)response.StatusCode <= 399)
                {
                    var newUrl = new Uri((response.Headers.Location).GetLeftPart());

                    throw new RedirectException(EventsEndpoint.Item1.ToString(), newUrl.ToString());
                }

                // The error body is read so it can be logged and included in the exception.
                var content = await response.Content.ReadAsStringAsync();

                var printed = await response.Print(false);

                Response?.Invoke(this, new HttpDataEventArgs(printed + Environment.NewLine + content));

                throw new HttpResponseException(response.StatusCode, content);
            }

            return response;
        }

        /// <summary>
        /// Non-generic form for when the response type is known only at run time. A null payload
        /// sends no body.
        /// </summary>
        public async Task<object> RequestAsAsync(HttpMethod method, string type, string name, object payload, Type responseType, bool auth = true, bool logRequest = true, bool logResponse = true)
        {
            var strPayload = payload?.SerializeToXml();
            var r = await RequestAsync(method, type, name, strPayload, auth, logRequest, logResponse);

            return r.DeserializeFromXml(responseType);
        }

        /// <summary>
        /// Serializes payload when present. With TRequest as string and the default null, no body
        /// is sent.
        /// </summary>
        public async Task<TResponse> RequestAsAsync<TRequest, TResponse>(HttpMethod method, string type, string name, TRequest payload = default, bool auth = true, bool logRequest = true, bool logResponse = true)
        {
            var strPayload = payload?.SerializeToXml();
            return (await RequestAsync(method, type, name, strPayload, auth, logRequest, logResponse)).DeserializeFromXml<TResponse>();
        }

        /// <summary>
        /// Central pipeline for non-streaming calls. It uses the events client and endpoint when
        /// type equals Events, otherwise the actions ones. When redirectEndpoint is given, it
        /// replaces the target for a followed redirect. The full body is read before the status is
        /// checked, so it can be logged and included in errors.
        /// </summary>
        public async Task<string> RequestAsync(HttpMethod method, string type, string name, string payload = null, bool auth = true, bool logRequest = true, bool logResponse = true, Tuple<Uri, IPAddress> redirectEndpoint = null)
        {
            var isEvents = type == Events;
            try
            {

                var endpoint = isEvents ? EventsEndpoint : ActionsEndpoint;
                string cookie;

                // Both message and response are disposed on leaving, so only the content string
                // survives.
                using (var msg = CreateMessage(redirectEndpoint ?? endpoint, method, type, name, out cookie, payload, false, auth))
                {

                    if (Request != null && logRequest)
                    {
                        var printed = await msg.Print(true, cookie);
                        Request(this, new HttpDataEventArgs(printed));
                    }

                    using (var response = await(isEvents ? _eventsHttpClient : _httpClient).SendAsync(msg))
                    {
                        var content = await response.Content.ReadAsStringAsync();

                        if (logResponse)
                        {
                            var printed = await response.Print(false);
                            Response?.Invoke(this, new HttpDataEventArgs(printed + Environment.NewLine + content));
                        }

                        var statusCode = (int)response.StatusCode;

                        // A 3xx is reduced to the left part of its Location. When following, the
                        // same method, path and payload are resent there by a recursive call,
                        // which in turn follows any further redirect.
                        if (statusCode >= 300 && statusCode <= 399)
                        {
                            var newUrl = new Uri(response.Headers.Location.GetLeftPart());

                            if (FollowRedirect)
                            {
                                var newIp = await ResolveDns(newUrl);

                                return await RequestAsync(method, type, name, payload, auth, logRequest, logResponse, new Tuple<Uri, IPAddress>(newUrl, newIp));
                            }

                            // Reports the configured base URI as the old location, even when this
                            // request went to a redirect endpoint.
                            throw new RedirectException(endpoint.Item1.ToString(), newUrl.ToString());
                        }

                        if (!response.IsSuccessStatusCode)
                        {
                            var ex = new HttpResponseException(response.StatusCode, content);

                            // For a 4xx other than 401 that has a body, the body is read as an
                            // ErrorInfo document and turned into a message: its trimmed summary
                            // plus the error code. Two specific codes get fixed texts instead. The
                            // resulting UserFriendlyException's inner exception is an
                            // XsiException, not an HttpResponseException, so the catch below
                            // rethrows it unchanged.
                            if (400 <= statusCode && statusCode < 500 && response.StatusCode != HttpStatusCode.Unauthorized && !string.IsNullOrEmpty(content))
                            {
                                var errorInfo = content.DeserializeFromXml<ErrorInfo>();
                                var errorText = errorInfo.summary.SafeTrim() + $"\n\nError: {errorInfo.errorCode}";

                                if (errorInfo.errorCode == 4477)
                                    errorText = "This call center does not let agents set their availability.";
                                else if (errorInfo.errorCode == 1116)
                                    errorText = "Data is invalid. Please correct and try again.";

                                throw new UserFriendlyException(errorText, new XsiException(errorInfo))
                                {
                                    Title = "Could not perform command"
                                };
                            }

                            throw ex;
                        }
                        return content;
                    }
                }
            }
            catch (Exception e)
            {
                // An HttpResponseException, thrown directly or wrapped one level deep, becomes an
                // AuthoritiveFailureException: Unauthorized for 401, General for any other status.
                // Everything else, including RedirectException, propagates as thrown.
                var hre = e.InnerException as HttpResponseException ??
                                      e as HttpResponseException;
                if (hre != null)
                {
                    throw new AuthoritiveFailureException(hre.StatusCode == HttpStatusCode.Unauthorized
                        ? AuthoritiveFailureException.FailureType.Unauthorized
                        : AuthoritiveFailureException.FailureType.General, e);
                }

                throw;
            }
        }

        /// <summary>
        /// Orders the resolved addresses by random GUID keys and takes the first, spreading clients
        /// across addresses. Returns null when no address is found.
        /// </summary>
        private async Task<System.Net.IPAddress> ResolveDns(Uri uri)
        {
            var result = await System.Net.Dns.GetHostEntryAsync(uri.Host);

            return result.AddressList.OrderBy(o => Guid.NewGuid()).FirstOrDefault(); //Rnd balancing
        }

        /// <summary>
        /// Builds the path as "/" + type + "/v2.0/" + name, e.g. "/x-events/v2.0/user/u1/...".
        /// Streaming requests use the streaming prefix in place of the first slash.
        /// </summary>
        private HttpRequestMessage CreateMessage(Tuple<Uri, IPAddress> endpoint, HttpMethod method, string type, string name, out string cookie, string payload = null, bool isStreaming = false, bool auth = true)
        {
            var p = (isStreaming ? StreamingUrlPart : "/") + type + $"/{Version}/{name}";
            Uri url;

            // Without a custom events URL, events and streaming requests are sent to the address
            // picked in Initialize rather than to the host name, so repeated requests reach the
            // same address. The Host header set below keeps the original name.
            if (!IsCustomEventsUrl && (type == Events || isStreaming))
            {
                url = new UriBuilder(endpoint.Item1)
                {
                    Host = endpoint.Item2.ToString()
                }.Uri;
                // The cookie string is looked up against the host-name URI, not the address URI;
                // RequestAsync passes it to request printing.
                cookie = _sharedCookies.GetCookieHeader(new Uri(endpoint.Item1, p));
            }
            else
            {
                url = endpoint.Item1;
                cookie = _sharedCookies.GetCookieHeader(url.Append(p));
            }


            var msg = new HttpRequestMessage(method, url.Append(p));

            // The Host header always carries the configured host name, which matters when the URL
            // host is an IP address.
            msg.Headers.Host = endpoint.Item1.Host;

            if (auth)
            {
                msg.Headers.Authorization = CreateAuthorizationHeader();
            }

            if (!String.IsNullOrEmpty(UserAgent))
                msg.Headers.Add("User-Agent", UserAgent);

            // Body and content type are added only for a nonempty payload; an empty string sends
            // no body.
            if (!String.IsNullOrEmpty(payload))
            {
                msg.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
                msg.Content = new StringContent(payload, Encoding.UTF8, "application/xml");
            }

            return msg;
        }

        /// <summary>
        /// Returns Bearer when AccessToken is set; otherwise Basic with the Base64 of the UTF-8
        /// bytes of "Username:Password".
        /// </summary>
        private AuthenticationHeaderValue CreateAuthorizationHeader()
        {
            if (AccessToken.IsNullOrEmpty())
            {
                var authBytes = Encoding.UTF8.GetBytes(Username + ":" + Password);
                return new AuthenticationHeaderValue("Basic", Convert.ToBase64String(authBytes));
            }
            return new AuthenticationHeaderValue("Bearer", AccessToken);
        }

        /// <summary>
        /// Disposes all three HttpClients; the shared cookie container needs no disposal.
        /// </summary>
        public void Dispose()
        {

            _httpClient?.Dispose();

            _streamingHttpClient?.Dispose();

            _eventsHttpClient?.Dispose();

        }

        /// <summary>
        /// Raised with printed outgoing messages, and only when there are subscribers. Response
        /// carries the printed status, headers and body.
        /// </summary>
        public event EventHandler<HttpDataEventArgs> Request;
        public event EventHandler<HttpDataEventArgs> Response;

        /// <summary>
        /// Internal, so other types in this assembly can publish data to Response subscribers
        /// through this client.
        /// </summary>
        internal void RaiseResponsne(HttpDataEventArgs e)
        {
            Response?.Invoke(this, e);
        }
    }


}
