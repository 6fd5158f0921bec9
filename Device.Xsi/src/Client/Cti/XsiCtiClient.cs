/*
 * Keeps one TCP or TLS connection to a CTI server, sends XML requests over it and matches each
 * response to its request by requestId. ConnectAsync resets the incremental XML reader and the
 * UTF-8 decoder, opens the stream and starts a background read loop that feeds OnDataAsync.
 * OnDataAsync decodes each chunk, cuts the text into whole XML documents and passes them to the
 * dispatcher, which calls the keepalive, Response and Event handlers registered in the
 * constructor. A request registers a TaskCompletionSource under a new GUID, is serialized and
 * written under a send lock, and is completed by OnResponse; ExecuteAsync then waits for it and
 * turns failed statuses into exceptions. The public call, directory and service methods only build
 * a payload from the Actions or Events path and Username and pass it to ExecuteAsync or
 * ExecuteForResultAsync.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Device.Xsi.Client.Cti.Exceptions;
using Device.Xsi.Client.EventArgs;
using Heijden.DNS;
using Heijden.Dns.Portable;
using Nito.AsyncEx;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Networking;

namespace Device.Xsi.Client.Cti
{
	public class XsiCtiClient : IDisposable
	{
        /// <summary>
        /// Milliseconds, used both as the TCP connect timeout in ConnectAsync and as the wait for
        /// each response in ExecuteAsync.
        /// </summary>
        public const int WaitTimeout = 5000;

        /// <summary>
        /// Chosen by ParseUrl when the URL has no explicit port and branding does not ask for TLS;
        /// DefaultSecurePort is chosen when it does.
        /// </summary>
        public const int DefaultPort = 8011;

        public const int DefaultSecurePort = 8012;

		public string Host { get; set; }

		/// <summary>
		/// Path prefix handed to every CtiRequests builder except AddChannelRequest, which gets
		/// Events; ParseUrl derives Events from this value.
		/// </summary>
		public string Actions { get; set; }

		public string Events { get; set; }

        public string Username { get; set; }
		/// <summary>
		/// Both are read again for every request through Credentials64, so a change takes effect on
		/// the next request without reconnecting.
		/// </summary>
		public string Password { get; set; }

        public bool Secure { get; set; }

		public TcpClient TcpClient { get; private set; }

		public Stream Stream { get; private set; }

		/// <summary>
		/// Raised after each successful write with the exact bytes written, but only while request
		/// logging is not suppressed.
		/// </summary>
		public event EventHandler<CtiDataEventArgs> Sent;

		/// <summary>
		/// Raised with a copy of every chunk read, before decoding, unless response logging is
		/// suppressed by EnableRequestLogging.
		/// </summary>
		public event EventHandler<CtiDataEventArgs> Received;

        /// <summary>
        /// Invoked from the dispatch path for each subscription event, right after its
        /// acknowledgement has been queued on the thread pool.
        /// </summary>
        public Action<SubscriptionEvent> OnSubscription { get; set; }

		public Action<ChannelTerminatedEvent> OnChannelTerminated { get; set; }

        /// <summary>
        /// Queries SRV records for lookup, through the branded DNS server on port 53 when one is
        /// set or the default resolver otherwise. Targets are ordered by ascending priority, then
        /// ascending weight, and lose their trailing dot; with resolveIp every A address of each
        /// target is appended in that order, otherwise the names are returned. Example: priorities
        /// 10 and 5 give the priority-5 target first. Returns null when the SRV query reports an
        /// error or has no records; with resolveIp the array can come back empty.
        /// </summary>
        public static async Task<string[]> ResolveDns(string lookup, bool resolveIp = false)
        {
            var dnsServer = Branding.Current.GetString("GeneralDnsServerString");
            var r = dnsServer.IsNullOrEmpty() ? new Resolver() : new Resolver(dnsServer, 53);
            var srv = await r.Query(lookup, QType.SRV, QClass.IN);

            if (srv.Error.IsNullOrEmpty() && srv.RecordsSRV.Any())
            {
                var res = new List<string>();
                foreach (var server in srv.RecordsSRV.OrderBy(it => it.PRIORITY).ThenBy(it => it.WEIGHT).Select(s => s.TARGET.StripSuffix(".")))
                {
                    if (resolveIp)
                    {
                        var v = await r.Query(server, QType.A, QClass.IN);
                        if (srv.Error.IsNullOrEmpty() && v.RecordsA.Any())
                        {
                            res.AddRange(v.RecordsA.Select(s => s.Address.ToString()));
                        }
                    }
                    else
                    {
                        res.Add(server.ToString());
                    }
                }
                return res.ToArray();
            }
            return null;
        }

        public static readonly Regex UrlWithPort = new Regex(@"(https?:\/\/.*):(\d*)\/?(.*)");
        /// <summary>
        /// Every serialized object binds the xsp prefix to this namespace, so outgoing XML always
        /// uses the same prefix.
        /// </summary>
        private static readonly XmlSerializerNamespaces Namespaces = new XmlSerializerNamespaces(new []{ new XmlQualifiedName("xsp", "http://schema.broadsoft.com/XspXMLInterface"), });
        /// <summary>
        /// Inbound bytes are UTF-8, like outbound XML. The decoder keeps a multi-byte sequence split
        /// across reads until its last byte arrives, so Reset must run before a new connection.
        /// </summary>
        private readonly Decoder _utf8Decoder = Encoding.UTF8.GetDecoder();

        /// <summary>
        /// Keyed by the GUID requestId written into each Request; an entry is removed only when
        /// OnResponse sees a response with that id.
        /// </summary>
        private readonly ConcurrentDictionary<string, TaskCompletionSource<Response>> _pendingRequests = new ConcurrentDictionary<string, TaskCompletionSource<Response>>();
        /// <summary>
        /// Keeps text across reads until a document is complete, so it must be reset before a new
        /// connection starts sending.
        /// </summary>
        private readonly ContinuousXmlReader2 _continuousXmlReader = new ContinuousXmlReader2();
        private readonly XmlDispatcher _dispatcher = new XmlDispatcher();
        /// <summary>
        /// Serializes writes to Stream, because requests, keepalive replies and event
        /// acknowledgements can be sent at the same time from different tasks and their bytes must
        /// not interleave.
        /// </summary>
        private readonly AsyncLock _senderLock = new AsyncLock();
        private readonly object _lastKeepAliveLock = new object();
        /// <summary>
        /// Starts at MinValue until the first connect or keepalive; it is read and written only
        /// through LastKeepAlive, under _lastKeepAliveLock.
        /// </summary>
        private DateTime _lastKeepAlive = DateTime.MinValue;

        public int Port { get; set; } = DefaultPort;

        public string PrimaryApplicationId { get; set; } = Guid.NewGuid().ToString();

        public string SecondaryApplicationId { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Suppression counters: logging is on while a counter is zero or below, each disable adds
        /// one, and each enable subtracts one without going under zero, so suppressions can nest.
        /// </summary>
        private int _disableLogRequests = 0;
        private int _disableLogResponses = 0;

        /// <summary>
        /// Each dispatched document is routed by its deserialized type to one of these three
        /// handlers; any other document type has no handler here.
        /// </summary>
        public XsiCtiClient()
        {
            _dispatcher.RegisterHandler<keepalive>(OnKeepAlive);
            _dispatcher.RegisterHandler<Response>(OnResponse);
            _dispatcher.RegisterHandler<Event>(OnEvent);
        }

        /// <summary>
        /// Takes the port, TLS flag and paths from the URL, but replaces its host with the SRV
        /// target names when a branded lookup is set and returns at least one name. Servers are
        /// tried in order: the first successful ConnectAsync wins, and each failed client is
        /// disposed and its exception swallowed. An exception from ResolveDns itself is not caught.
        /// When every server fails, an InvalidOperationException is thrown.
        /// </summary>
        public static async Task<XsiCtiClient> FromBranding(string user, string password, string server)
        {
            ParseUrl(server, out string host, out int port, out bool isSecure, out string actions,
                out string events);

            var servers = new[] {host};
            if (!Branding.Xsi.ServerLookup.Value.IsNullOrEmpty())
            {
                var resolved = await ResolveDns(Branding.Xsi.ServerLookup.Value);
                if (resolved != null && resolved.Length > 0)
                    servers = resolved;
            }

            foreach (var s in servers)
            {
                XsiCtiClient conn = null;
                try
                {
                    conn = new XsiCtiClient
                    {
                        Host = s,
                        Port = port,
                        Username = user,
                        Password = password,
                        Actions = actions,
                        Events = events,
                        Secure = isSecure
                    };
                    await conn.ConnectAsync();
                    return conn;
                }
                catch
                {
                    conn?.Dispose();
                    conn = null;
                }
            }
            throw new InvalidOperationException("Couldn't connect to any server");
        }

        public static void ParseUrl(string url, out string host, out int port, out bool isSecure, out string actions,
            out string events)
        {
            var uri = new Uri(url);
            actions = uri.AbsolutePath.StripPrefix("/");
            if (string.IsNullOrEmpty(actions)) actions = "com.broadsoft.xsi-actions";

            events = actions.Replace("actions", "events");
            isSecure = Branding.Xsi.CtiTls.Value;
            host = uri.Host;
            port = UcEnvironment.Port ??  (UrlWithPort.IsMatch(url) ? uri.Port: (isSecure ? DefaultSecurePort :DefaultPort));
        }

        /// <summary>
        /// Action wrappers like this one await ExecuteAsync and drop the response body; every
        /// failure reaches the caller as an exception thrown there.
        /// </summary>
        public Task SavePersonalRecord(Personal p, CancellationToken ct = default(CancellationToken))
        {
            return ExecuteAsync(CtiRequests.SavePersonalRecordRequest(Actions, Username, p), ct);
        }

        public Task DeletePersonalRecord(string id, CancellationToken ct = default(CancellationToken))
        {
            return ExecuteAsync(CtiRequests.DeletePersonalRecord(Actions, Username, id), ct);
        }

        public Task SetPreferredEndpoint(string lineId = null,
            CancellationToken ct = default(CancellationToken))
        {
            return ExecuteAsync(CtiRequests.SetPreferredEndpoint(Actions, Username, lineId), ct);
        }

        public Task SetDispositionCode(string outcome, string callId, CancellationToken ct = default(CancellationToken))
        {
            return ExecuteAsync(CtiRequests.SetDispositionCodeRequest(Actions, Username, outcome, callId), ct);
        }
        
        /// <summary>
        /// Result wrappers deserialize the response's XmlElement into the requested type and return
        /// null when the response has no body.
        /// </summary>
        public Task<Supervisors> GetSupervisors(CancellationToken ct = default (CancellationToken))
        {
            return ExecuteForResultAsync<Supervisors>(CtiRequests.GetSupervisorsRequest(Actions, Username), ct);
        }

        /// <summary>
        /// This request and the next are built from the group and service provider ids only;
        /// Username is not passed.
        /// </summary>
        public Task<ACDAgentUnavailableCodes> GetEnterpriseUnavailableCodes(string groupId, string serviceProviderId, CancellationToken ct = default (CancellationToken))
        {
            return ExecuteForResultAsync<ACDAgentUnavailableCodes>(CtiRequests.GetEnterpriseUnavailableCodesRequest(Actions, groupId, serviceProviderId), ct);
        }

        public Task<ACDAgentUnavailableCodes> GetServiceProviderUnavailableCodes(string groupId, string serviceProviderId, CancellationToken ct = default(CancellationToken))
        {
            return ExecuteForResultAsync<ACDAgentUnavailableCodes>(CtiRequests.GetServiceProviderUnavailableCodesRequest(Actions, groupId, serviceProviderId), ct);
        }

        public Task<ACDCallDispostionCodes> GetDispositionCodes(string userId, CancellationToken ct = default(CancellationToken))
        {
            return ExecuteForResultAsync<ACDCallDispostionCodes>(CtiRequests.GetDispositionCodesRequest(Actions, userId), ct);
        }

        public Task ChangePassword(string oldPassword, string newPassword, CancellationToken ct = default (CancellationToken))
        {
            return ExecuteAsync(CtiRequests.ChangePasswordRequest(Actions, Username, oldPassword, newPassword), ct);
        }

        public Task<ACDDNIS> GetAcdDnis(string userId, CancellationToken ct = default(CancellationToken))
        {
            return ExecuteForResultAsync<ACDDNIS>(CtiRequests.GetAcdDnisRequest(Actions, userId),  ct);
        }

        public Task RequestAssistance(CancellationToken ct = default (CancellationToken))
        {
            return ExecuteAsync(CtiRequests.RequestAssistanceRequest(Actions, Username),  ct);
        }

	    /// <summary>
	    /// The cast fails at run time unless FetchService deserialized into exactly T; when the
	    /// response has no body, a value-type T gets its default.
	    /// </summary>
	    public async Task<T> FetchServiceAs<T>(string name, CancellationToken ct = default (CancellationToken))
		{
			var t = typeof(T);
			return (T)await FetchService(name, t, ct);
		}

		/// <summary>
		/// Uses the same builder as GetServices, here with a service name, and deserializes into
		/// the runtime type the caller passes in.
		/// </summary>
		public Task<object> FetchService(string name, Type responseType, CancellationToken ct = default(CancellationToken))
		{
			return ExecuteForResult(CtiRequests.GetServicesRequest(Actions, Username, name),
				responseType, ct
			);
		}

        public Task DeleteService(string name, CancellationToken ct = default (CancellationToken))
        {
            return ExecuteAsync(CtiRequests.DeleteServiceRequest(Actions, Username, name), ct);
        }

        public Task AddService(string name, object payload, CancellationToken ct = default (CancellationToken))
        {
            return ExecuteAsync(CtiRequests.AddServiceRequest(Actions, Username, name, payload), ct);
        }

        public Task UpdateService(string name, object payload, CancellationToken ct = default (CancellationToken))
        {
            return ExecuteAsync(CtiRequests.UpdateServiceRequest(Actions, Username, name, payload), ct);
        }
        
        public Task<Services> GetServices(CancellationToken ct = default(CancellationToken))
        {
            return ExecuteForResultAsync<Services>(CtiRequests.GetServicesRequest(Actions, Username, null), ct);
        }

        public Task<Versions> GetVersions(CancellationToken ct = default(CancellationToken))
        {
            return ExecuteForResultAsync<Versions>(CtiRequests.GetVersionsRequest(Actions, Username), ct);
        }
        
        public Task<Calls> GetCalls(string userId, CancellationToken ct = default(CancellationToken))
        {
            return ExecuteForResultAsync<Calls>(CtiRequests.GetCallsRequest(Actions, userId), ct);
        }

        /// <summary>
        /// Suppresses the Received event while the profile request is in flight and re-enables it
        /// in finally, even on failure. The suppression is a counter on the whole client, so any
        /// other data read during that window, such as responses or events, is not raised either.
        /// </summary>
        public async Task<AccessDevices1> GetDeviceProfile(CancellationToken ct = default(CancellationToken))
        {
            try
            {
                EnableRequestLogging(true, false);
                return await ExecuteForResultAsync<AccessDevices1>(
                    CtiRequests.GetDeviceProfileRequest(Actions, Username), ct);
            }
            finally
            {
                EnableRequestLogging();
            }
        }

	    public Task<Response> PostBusyLampField(BusyLampField blf, CancellationToken ct)
	    {
	        return ExecuteAsync(CtiRequests.PostBusyLampFieldRequest(Actions, Username, blf), ct);
	    }

	    public Task<BusyLampField> GetBusyLampField(CancellationToken ct)
	    {
	        return ExecuteForResultAsync<BusyLampField>(CtiRequests.GetBusyLampFieldRequest(Actions, Username), ct);
	    }

        public Task<CallLogs> GetCallLogs(CancellationToken ct = default (CancellationToken))
        {
            return ExecuteForResultAsync<CallLogs>(CtiRequests.GetCallLogsRequest(Actions, Username), ct);
        }

	    /// <summary>
	    /// Pages through a personal directory: startZeroBased and count (1000 by default) go to the
	    /// shared directory builder, with extras as additional parameters; the other directory
	    /// methods differ only in the kind string.
	    /// </summary>
	    public Task<Personal> GetPersonalDirectories(CancellationToken ct, int startZeroBased = 0, int count = 1000, Dictionary<string,string> extras = null)
	    {
	        return
	            ExecuteForResultAsync<Personal>(
	                CtiRequests.GetGroupDirectoriesRequest(Actions, Username, "personal", startZeroBased, count, extras),
	                ct);
	    }

	    public Task<EnterpriseCommon> GetEnterpriseCommonDirectories(CancellationToken ct, int startZeroBased = 0,
	        int count = 1000, Dictionary<string,string> extras = null)
	    {
	        return
	            ExecuteForResultAsync<EnterpriseCommon>(
	                CtiRequests.GetGroupDirectoriesRequest(Actions, Username, "enterprisecommon", startZeroBased, count, extras),
	                ct);
	    }

        public Task<GroupCommon> GetGroupCommonDirectories(CancellationToken ct, int startZeroBased = 0, int count = 1000, Dictionary<string, string> extras = null)
	    {
	        return ExecuteForResultAsync<GroupCommon>(CtiRequests.GetGroupDirectoriesRequest(Actions, Username, "groupcommon", startZeroBased, count, extras), ct);
	    }

        public Task<Enterprise> GetEnterpriseDirectories(CancellationToken ct, int startZeroBased = 0, int count = 1000, Dictionary<string, string> extras = null)
	    {
	        return ExecuteForResultAsync<Enterprise>(CtiRequests.GetGroupDirectoriesRequest(Actions, Username, "enterprise", startZeroBased, count, extras), ct);
        }

        public Task<Group> GetGroupDirectories(CancellationToken ct, int startZeroBased = 0, int count = 1000, Dictionary<string, string> extras = null)
	    {
	        return
	            ExecuteForResultAsync<Group>(
	                CtiRequests.GetGroupDirectoriesRequest(Actions, Username, "group", startZeroBased, count, extras), ct);
        }


        /// <summary>
        /// Call-control methods return the raw Response, because their success carries no body to
        /// deserialize.
        /// </summary>
        public Task<Response> HoldCall(string callId, CancellationToken ct = default(CancellationToken))
        {
            return ExecuteAsync(CtiRequests.HoldRequest(Actions, Username, callId), ct);
        }

        public Task<Response> PauseRecording(string callId, CancellationToken ct = default(CancellationToken))
        {
            return ExecuteAsync(CtiRequests.PauseRecordingRequest(Actions, Username, callId), ct);
        }

        public Task<Response> ResumeRecording(string callId, CancellationToken ct = default(CancellationToken))
        {
            return ExecuteAsync(CtiRequests.ResumeRecordingRequest(Actions, Username, callId), ct);
        }

        public Task<Response> ReleaseCall(string callId, CancellationToken ct = default(CancellationToken))
        {
            return ExecuteAsync(CtiRequests.ReleaseRequest(Actions, Username, callId), ct);
        }

	    public Task<CallStartInfo> Dial(string address, string location, string locationAddress,
	        string origin,  CancellationToken ct = default(CancellationToken))
	    {
	        return ExecuteForResultAsync<CallStartInfo>(CtiRequests.DialRequest(Actions, Username, address, location, locationAddress, origin),  ct);
	    }

	    public Task<Profile> GetProfile(CancellationToken ct = default(CancellationToken))
        {
            return ExecuteForResultAsync<Profile>(CtiRequests.GetProfileRequest(Actions, Username), ct);
        }
        
        public Task<Response> Talk(string callId, CancellationToken ct = default(CancellationToken))
        {
            return ExecuteAsync(CtiRequests.TalkRequest(Actions, Username, callId), ct);
        }

        public Task<Response> Conference(string heldCallId, string consultCallId, CancellationToken ct = default(CancellationToken))
        {
            return ExecuteAsync(CtiRequests.ConferenceRequest(Actions, Username, heldCallId, consultCallId), ct);
        }
        
        public Task<Response> ConsultTransfer(string heldCallId, string consultCallId, CancellationToken ct = default(CancellationToken))
        {
            return ExecuteAsync(CtiRequests.ConsultTransferRequest(Actions, Username, heldCallId, consultCallId), ct);
        }
        
        public Task<Response> BlindTransfer(string callId, string address, CancellationToken ct = default(CancellationToken))
        {
            return ExecuteAsync(CtiRequests.BlindTransferRequest(Actions, Username, callId, address), ct);
        }

        public Task<Response> TransmitDtmf(string callId, string digits, CancellationToken ct = default(CancellationToken))
        {
            return ExecuteAsync(CtiRequests.TransmitDtmfRequest(Actions, Username, callId, digits), ct);
        }

        public Task<CallStartInfo> DirectedCallPickup(string address, CancellationToken ct = default(CancellationToken))
        {
            return ExecuteForResultAsync<CallStartInfo>(CtiRequests.DirectedCallPickupRequest(Actions, Username, address), ct);
        }

        /// <summary>
        /// The channel request goes to the Events path; expires defaults to 660 and is passed
        /// through unchanged. The returned XsiCtiChannel keeps a reference to this client.
        /// </summary>
        public async Task<XsiCtiChannel> AddChannelAsync(string channelSetId, CancellationToken ct = default(CancellationToken), int expires = 660)
        {
            var channel = await ExecuteForResultAsync<Channel>(CtiRequests.AddChannelRequest(Events, channelSetId, expires), ct);
            return new XsiCtiChannel(this, channelSetId, channel);
        }

        public Task CallCenterRequest(CallCenter cc, CancellationToken ct = default(CancellationToken))
        {
            return ExecuteAsync(CtiRequests.CallCenterRequest(Actions, Username, cc), ct);
        }

        /// <summary>
        /// The reader and decoder are reset before connecting, so a document or multi-byte sequence
        /// left over from an earlier connection cannot merge with the new stream. The read loop
        /// starts only once Stream is set, and LastKeepAlive is set to the connect time rather than
        /// MinValue or an older value.
        /// </summary>
        public async Task ConnectAsync()
        {
            _continuousXmlReader.Reset();
            _utf8Decoder.Reset();
            var res = await TcpClientFactory.Default.Connect(Host, Port, TimeSpan.FromMilliseconds(WaitTimeout), Secure);
            TcpClient = res.Item1;
            Stream = res.Item2;
            RunningTask = RunningTask.Start(ct => Stream.ReadForeverAsync(ct, OnDataAsync));
            LastKeepAlive = DateTime.Now;
        }

        private RunningTask RunningTask { get; set; }

        /// <summary>
        /// Any exception while cancelling and waiting for the read loop is swallowed, and the
        /// stream and client are always disposed and nulled afterwards, so a later SendAsync throws
        /// InvalidOperationException. Requests still waiting are not completed here.
        /// </summary>
        public async Task Disconnect()
        {
            try
            {
                if (RunningTask != null)
                {
                    await RunningTask.CancelAndWait(true);
                    RunningTask.Dispose();
                    RunningTask = null;
                }
            }
            catch
            {
            }
            finally
            {
                Stream?.Dispose();
                TcpClient?.Dispose();
                Stream = null;
                TcpClient = null;
            }
        }

        /// <summary>
        /// Locked because the read path writes this value on each keepalive while other threads may
        /// read it.
        /// </summary>
        public DateTime LastKeepAlive
        {
            get
            {
                lock (_lastKeepAliveLock)
                {
                    return _lastKeepAlive;
                }
            }
            set
            {
                lock (_lastKeepAliveLock)
                {
                    _lastKeepAlive = value;
                }
            }
        }

        /// <summary>
        /// Waits for the matching response within WaitTimeout or until ct is cancelled. A failed
        /// 4xx response with a body becomes a UserFriendlyException built from the ErrorInfo
        /// summary and code, with error 4477 replaced by a fixed availability message. A 4xx
        /// response without a body becomes an AuthoritiveFailureException: Unauthorized for 401,
        /// General otherwise, so 404 gives General. Any other failed status, such as 500, becomes a
        /// BadStatusCodeException.
        /// </summary>
        internal async Task<Response> ExecuteAsync(RequestPayload payload, CancellationToken ct)
	    {
            var tcs = await SendRequestAsync(payload);
	        var response = await tcs.Task.GetResultWithin(WaitTimeout, ct);
	        if (!response.Succeded)
	        {
	            if (400 <= response.statusCode && response.statusCode < 500)
	            {
	                if (response.Item != null)
	                {
                        var errorInfo = ((XmlElement)response.Item).Deserialize<ErrorInfo>();
	                    var errorText = errorInfo.summary.SafeTrim() + $"\n\nError: {errorInfo.errorCode}";
	                    if(errorInfo.errorCode == 4477)
	                        errorText = "This call center does not let agents set their availability.";
	                    throw new UserFriendlyException(errorText, new XsiException(errorInfo)){Title = "Could not perform command"};
	                } 
                    throw new AuthoritiveFailureException(response.statusCode == 401 ? AuthoritiveFailureException.FailureType.Unauthorized : AuthoritiveFailureException.FailureType.General, null);
	            }
                throw new BadStatusCodeException(response.statusCode);
            }

	        return response;
	    }

	    /// <summary>
	    /// A response without an Item yields the type's default value, which is null for reference
	    /// types, rather than an error.
	    /// </summary>
	    internal async Task<object> ExecuteForResult(RequestPayload payload, Type resultType, CancellationToken ct)
		{
			var response = await ExecuteAsync(payload, ct);
		    var responsePayload = (XmlElement)response.Item;
		    return responsePayload != null ? responsePayload.Deserialize(resultType) : resultType.GetDefaultValue();
        }

		internal async Task<TResponse> ExecuteForResultAsync<TResponse>(RequestPayload payload,
			CancellationToken ct)
		{
			return (TResponse) await ExecuteForResult(payload, typeof(TResponse), ct);
		}

		/// <summary>
		/// The completion source is added before the bytes are written, so a reply that arrives at
		/// once still finds it. RunContinuationsAsynchronously keeps the caller's continuation from
		/// running inline on the read path when OnResponse calls SetResult. Each request carries
		/// the credentials with it.
		/// </summary>
		internal async Task<TaskCompletionSource<Response>> SendRequestAsync(RequestPayload payload)
		{
			var requestId = Guid.NewGuid().ToString();
			var rq = new Request
			{
				requestId = requestId,
				ItemElementName = ItemChoiceType.credentials,
				Item = Credentials64,
				Item1 = payload.ToXmlElement()
			};
			var tcs = new TaskCompletionSource<Response>(TaskCreationOptions.RunContinuationsAsynchronously);
		    _pendingRequests.TryAdd(requestId, tcs);
		    await SendObject(rq);
		    return tcs;
		}

		/// <summary>
		/// Called with true to undo an earlier false. Example: from 0/0, (true, false) leaves
		/// requests at 0 and responses at 1, and the later call with no arguments brings both back
		/// to 0.
		/// </summary>
		private void EnableRequestLogging(bool logRequest = true, bool logResponse = true)
		{
			if (logRequest)  _disableLogRequests = Math.Max(0, _disableLogRequests - 1); else _disableLogRequests++;
			if (logResponse) _disableLogResponses = Math.Max(0, _disableLogResponses - 1); else _disableLogResponses++;
		}

		private bool LogRequestsEnabled
		{
			get { return _disableLogRequests <= 0; }
		}

		private bool LogResponsesEnabled
		{
			get { return _disableLogResponses <= 0; }
		}
		
		/// <summary>
		/// Serializes with the xsp namespace binding and encodes as UTF-8, the same encoding the
		/// read path decodes.
		/// </summary>
		private Task SendObject<T>(T obj)
		{
			var xml = obj.SerializeToXml(Namespaces);
			var bytes = Encoding.UTF8.GetBytes(xml);
			return SendAsync(bytes);
		}

		/// <summary>
		/// The null check sits inside the lock, so a send after Disconnect fails with
		/// InvalidOperationException instead of writing to a disposed stream. Sent is raised after
		/// the lock is released, and only when the write did not throw.
		/// </summary>
		private async Task SendAsync(byte[] bytes)
		{
			using (await _senderLock.LockAsync())
			{
				if (Stream == null) throw new InvalidOperationException("Stream == null!");
				await Stream.WriteAsync(bytes, 0, bytes.Length);
			}
			if(LogRequestsEnabled)
				Sent?.Invoke(this, new CtiDataEventArgs(bytes));
		}

        /// <summary>
        /// Plain UTF-8 bytes of "user:password", rebuilt on every read; how they appear in the XML
        /// depends on how Request serializes its Item.
        /// </summary>
        private byte[] Credentials64 => Encoding.UTF8.GetBytes(Username + ":" + Password);

        /// <summary>
        /// Only the first bytesRead bytes are valid, so they are copied into an array of exactly
        /// that size before being passed to Received and to the decoder.
        /// </summary>
        private async Task OnDataAsync(byte[] bytes, int bytesRead)
        {
            var buffer = new byte[bytesRead];
            System.Array.Copy(bytes, buffer, bytesRead);

            if (LogResponsesEnabled)
                Received?.Invoke(this, new CtiDataEventArgs(buffer));

            // GetMaxCharCount gives enough room for any chunk, and the string takes only the count
            // GetChars produced. Example: a 3-byte character split 2+1 across reads yields nothing
            // for the first two bytes and the whole character on the next read.
            var chars = new char[Encoding.UTF8.GetMaxCharCount(bytesRead)];
            var inStr = new string(chars, 0, _utf8Decoder.GetChars(buffer, 0, bytesRead, chars, 0));

            // A chunk can complete zero, one or several documents; each is dispatched in arrival
            // order before the next chunk is processed.
            foreach (var xd in _continuousXmlReader.Append(inStr))
            {
                _dispatcher.DispatchDocument(xd); 
            }
        }
		
		/// <summary>
		/// The event body is deserialized once and branched on its runtime type. Channel-terminated
		/// events are only passed to the callback, without any acknowledgement, and other event
		/// types are dropped.
		/// </summary>
		private void OnEvent(Event arg)
		{
            var baseEvent = ((XmlElement)arg.Item).Deserialize<BaseEvent>();

			if (baseEvent is ChannelTerminatedEvent cte)
			{
				OnChannelTerminated?.Invoke(cte);
			}
		    else if (baseEvent is SubscriptionEvent se)
            {
                // The acknowledgement echoes the event's requestId and eventID with status 200. It
                // is sent on the thread pool so the dispatch path never waits on the send lock,
                // which also means the callback below can run before the acknowledgement is
                // written.
                Task.Run(async () =>
                {
                    var evSrvResp = new EventResponse
                    {
                        requestId = arg.requestId,
                        Item = new EventResponse1()
                        {
                            eventID = se.eventID,
                            statusCode = 200,
                            reason = "OK"
                        }.ToXmlElement()
                    };
                    await SendObject(evSrvResp);
                });
                OnSubscription?.Invoke(se);
            }
        }

		/// <summary>
		/// TryRemove makes sure each pending request is completed at most once; a response whose id
		/// is not in the dictionary is ignored.
		/// </summary>
		private void OnResponse(Response arg)
		{
		    if (_pendingRequests.TryRemove(arg.requestId, out var tcs))
		    {
		        tcs.SetResult(arg);
		    }
		}

		/// <summary>
		/// Records the time and answers with the same requestId; the reply goes through the thread
		/// pool, like the event acknowledgement, to keep dispatch from waiting on the send lock.
		/// </summary>
		private void OnKeepAlive(keepalive arg)
		{
			LastKeepAlive = DateTime.Now;
			Task.Run(() =>
			{
				var serverResp = new keepaliveResponse {requestId = arg.requestId};
				return SendObject(serverResp);
			});
		}

        /// <summary>
        /// Unlike Disconnect, this disposes the client, stream and read task in place, without
        /// cancelling or waiting for the loop and without clearing the properties.
        /// </summary>
        public void Dispose()
        {
            TcpClient?.Dispose();
            Stream?.Dispose();
            RunningTask?.Dispose();
        }
    }
}
