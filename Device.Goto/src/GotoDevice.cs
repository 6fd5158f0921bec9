/*
 * Connects the application to the Goto cloud telephony service through an OAuth-backed REST client
 * and a WebSocket event stream, and exposes telephony, call history and peer features over that
 * connection. The connection is built lazily by the keep-alive loop: CreateConnectionIfNeeded
 * signs in, picks the last PBX and the first line, subscribes that line to a session and opens the
 * session's WebSocket. WebSocket call events flow into GotoTelephonyFeature.ProcessCallEvent,
 * which turns them into hub call updates keyed by phone number. Features read the shared
 * connection under its reader lock, while DropConnection and CreateConnectionIfNeeded replace it
 * through the update path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Device.Goto.Client;
using Device.Goto.Client.DTO;
using Device.Goto.Client.WsDTO;
using IXRIRIX.Common;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.OAuth;

namespace Device.Goto
{
    [DeviceDescription("Goto", DeviceType = DeviceType.Goto)]
    public class GotoDevice : DeviceBase
    {
        /// <summary>
        /// Holds the live connection or null; readers use ReaderLock or ReaderLockForResult, and
        /// only CreateConnectionIfNeeded and DropConnection replace it.
        /// </summary>
        private AsyncLocked<GotoConnectionObject> Connection { get; } = new AsyncLocked<GotoConnectionObject>();
        private readonly GotoTelephonyFeature _telephonyFeature;
        private readonly GotoCallHistoryFeature _callHistoryFeature;
        private readonly GotoPeerFeature _peerFeature;
        /// <summary>
        /// Seconds of WebSocket silence tolerated before a keep-alive run treats the socket as
        /// dead.
        /// </summary>
        private const int PingKeepAliveTimer = 70;

        public GotoDevice() : base(DeviceType.Goto)
        {
            _telephonyFeature = new GotoTelephonyFeature(this);
            _callHistoryFeature = new GotoCallHistoryFeature(this);
            _peerFeature = new GotoPeerFeature(this);
        }

        /// <summary>
        /// Each run first makes sure a connection exists, then probes it; any failure tears the
        /// connection down with NoMonitor and rethrows so the base keep-alive logic sees the error.
        /// </summary>
        protected override async Task KeepAliveProc(KeepAliveState arg)
        {
            try
            {
                // True only when this run built a new connection, so the ready state is raised
                // once per connect rather than on every run.
                if (await CreateConnectionIfNeeded())
                {
                    ReadyState(true, HookState.OnHook);
                }

                await Connection.ReaderLock(async o =>
                {
                    // A REST round trip that fails here also counts as a lost connection.
                    await o.RestClient.GetMe();

                    // For example, with the last message received 71 seconds ago the check exceeds
                    // 70 and the connection is dropped; at exactly 70 it survives.
                    if ((DateTime.Now - o.WsClient.LastReceived).TotalSeconds > PingKeepAliveTimer)
                    {
                        throw new Exception("WebSocket disconnected");
                    }
                });
            }
            catch (Exception)
            {
                await DropConnection(HookState.NoMonitor);
                throw;
            }
        }

        /// <summary>
        /// Disposes the current connection, stores null in its place and reports the device not
        /// ready with the given hook state; the next keep-alive run then builds a fresh connection.
        /// </summary>
        private async Task DropConnection(HookState hookState)
        {
            await Connection.UpdateObject(async o =>
            {
                try
                {
                    await (o?.Die() ?? Task.CompletedTask);
                    o?.Dispose();
                }
                catch (Exception e)
                {
                    // Teardown errors are logged, not rethrown, so the connection is still
                    // cleared.
                    Logger.Exception(e, nameof(DropConnection));
                }
                finally
                {
                    o?.Dispose();

                    ReadyState(false, hookState);
                }

                return null;
            });

            ReadyState(false, hookState);
        }

        /// <summary>
        /// Returns false with the existing connection untouched when one is present; otherwise
        /// builds one and returns true. The steps run in this order because each needs the previous
        /// result: token, client, user, PBX, line, session, subscription, WebSocket.
        /// </summary>
        private Task<bool> CreateConnectionIfNeeded()
        {
            return Connection.UpdateObjectForResult(async old =>
            {
                if (old != null)
                {
                    return new Tuple<bool, GotoConnectionObject>(false, old);
                }

                GotoClient restClient = null;
                GotoWsClient wsClient = null;
                ListLinesResponseDto lines = null;
                string userId;
                string organizationId;
                string accountKey;

                try
                {
                    // Reads the stored token; the callback passed below refreshes it from the
                    // stored OAuth parameters whenever the client invokes it.
                    AccessToken accessToken =
                        OAuthFlow.LoadTokenFromPreferences("Goto");

                    restClient = GotoProvider.CreateClient(
                        accessToken,
                        async token => await OAuthFlow.RefreshTokenFromPreferences(
                            GotoProvider.GetOAuthParams(),
                            "Goto"));

                    MeDto me = await restClient.GetMe();

                    UserDataResponseDto userData = await restClient.GetUserData(me.UserName);

                    // When the user belongs to several PBXes, the last one listed supplies the
                    // user id and drives the choice of account key.
                    var lastPbx = userData.Data.Tenants.Pbxes.Last();

                    userId = lastPbx.UserInfo.UserId ?? "";

                    lines = await restClient.GetLines();

                    // Only the first line is subscribed.
                    LineDto line = lines.Items.FirstOrDefault();

                    CreateSessionDto session = await restClient.CreateSession();

                    // The subscription id is the last path segment of the session's self URI; for
                    // a path ending in /sessions/abc it is abc.
                    string[] selfPath = session.Self.AbsolutePath.Split('/');

                    var subId = selfPath[selfPath.Length - 1];
                    var lineId = line.Id;
                    organizationId = line.Organization.Id;
                    // Prefers the account whose display name equals the chosen PBX name and falls
                    // back to the first account.
                    accountKey = me.UrnScimSchemasExtensionGetGo10.Accounts.FirstOrDefault(f => f.Display == lastPbx.Name)?.Value ?? me.UrnScimSchemasExtensionGetGo10.Accounts.First().Value;

                    await restClient.AddLineSubscription(subId, lineId, organizationId);

                    string uri = session.Ws;

                    // Hands the client a callback that writes text to the data log as received
                    // data, tagged with the device type name.
                    wsClient = new GotoWsClient(uri, s => DataLogger.Log(DeviceType.ToString(), DataDirection.Received, s));
                    // Only events carrying Data reach the telephony feature; the cast expects the
                    // client to deliver CallEventDto objects.
                    wsClient.MessageHandler = (object o) =>
                    {
                        CallEventDto evt = (CallEventDto)o;

                        if (evt.Data != null)
                        {
                            _telephonyFeature.ProcessCallEvent(evt);
                        }
                    };

                    await wsClient.Connect();
                }
                catch (Exception e)
                {
                    // Disposes whichever clients were built before rethrowing; owner contacts are
                    // set only after every step has succeeded.
                    Logger.Exception(e);

                    restClient?.Dispose();
                    wsClient?.Dispose();

                    throw;
                }

                // Owner contacts are rebuilt from the load info on each successful connect.
                OwnerContactInt =
                    CreateContact(new ContactInfo
                    {
                        Tel = LoadInfo.InternalTel,
                        DisplayName = LoadInfo.OwnerName,
                        InternalInfo = new ContactInfo.InternalContactInfo
                        {
                            Department = LoadInfo.Department,
                            Email = LoadInfo.Email
                        }
                    });

                OwnerContactExt =
                    CreateContact(new ContactInfo(
                        LoadInfo.ExternalTel,
                        LoadInfo.OwnerName));

                return new Tuple<bool, GotoConnectionObject>(
                    true,
                    new GotoConnectionObject(
                        restClient,
                        wsClient,
                        userId,
                        organizationId,
                        accountKey));
            });
        }

        /// <summary>
        /// Bundles both clients with the ids later REST calls need; disposing it disposes both
        /// clients.
        /// </summary>
        private class GotoConnectionObject : IDisposable
        {
            public GotoClient RestClient { get; }
            public GotoWsClient WsClient { get; }
            public string UserId { get; }
            public string OrganizationId { get; }
            public string AccountKey { get; }

            public GotoConnectionObject(GotoClient restClient, GotoWsClient wsClient, string userId, string organizationId, string accountKey)
            {
                RestClient = restClient;
                WsClient = wsClient;
                UserId = userId;
                OrganizationId = organizationId;
                AccountKey = accountKey;
            }

            public Task Die()
            {
                return Task.CompletedTask;
            }

            public void Dispose()
            {
                RestClient?.Dispose();
                WsClient?.Dispose();
            }
        }

        private class GotoPeerFeature : PeerFeature<GotoDevice>
        {
            public GotoPeerFeature(GotoDevice parent) : base(parent)
            {
            }

            /// <summary>
            /// Peer monitoring is reported as invalid for every peer.
            /// </summary>
            protected override Task<MonitorResult> InnerMonitorPeer(Peer peer)
            {
                return Task.FromResult(MonitorResult.Invalid);
            }

            protected override Task InnerUnmonitorPeer(Peer peer)
            {
                return Task.CompletedTask;
            }

            public override Task<Peer[]> FetchPeers()
            {
                throw new NotImplementedException();
            }

            public override Task<Peer> FetchPeerById(string id)
            {
                throw new NotImplementedException();
            }

            public override Task<PeerProfile> FetchMyProfile()
            {
                throw new NotImplementedException();
            }

            public override Task<PeerProfile> FetchPeerProfile(Peer peer)
            {
                var uri = new Uri(peer.ImAddress);

                return FetchProfile(uri);
            }

            private Task<PeerProfile> FetchProfile(Uri url)
            {
                throw new NotImplementedException();
            }
        }

        private class GotoCallHistoryFeature : CallHistoryFeature<GotoDevice>
        {
            public GotoCallHistoryFeature(GotoDevice device) : base(device)
            {
            }

            /// <summary>
            /// Fetches the user's call history under the connection reader lock and merges records
            /// that started in the same whole second into one history item.
            /// </summary>
            public override Task<CallHistoryItem[]> FetchCallHistory()
            {
                return Device.Connection.ReaderLockForResult(async r =>
                {
                    var ch = await r.RestClient.GetCallHistory(r.UserId, r.AccountKey);
                    // The grouping key is whole seconds: start times 10:00:05.200 and 10:00:05.900
                    // share a key and become one item, while 10:00:06.100 starts another.
                    CallHistoryItem[] rv = ch.Items.GroupBy(g => g.StartTime.Ticks / TimeSpan.TicksPerSecond)
                        .Select(z =>
                        {
                            // An answered record in the group wins, so a call answered on any leg
                            // is shown as answered; with none answered the first record is used.
                            var item = z.FirstOrDefault(f => f.AnswerTime.HasValue) ?? z.First();

                            // Any direction other than OUTBOUND, ignoring case, counts as
                            // incoming.
                            var direction = item.Direction.Equals("OUTBOUND", StringComparison.OrdinalIgnoreCase)
                                ? CallDirection.Outgoing
                                : CallDirection.Incoming;

                            bool isMissed = !item.AnswerTime.HasValue;

                            string callerName = item.Caller.Name;
                            string calledName = item.Callee.Name;

                            string callerNumber = item.Caller.Number;
                            string calledNumber = item.Callee.Number;

                            // The literal name Unknown is blanked so the contact shows no name.
                            if (callerName == "Unknown")
                            {
                                callerName = "";
                            }

                            if (calledName == "Unknown")
                            {
                                calledName = "";
                            }

                            var callerContact = Device.CreateContact(new ContactInfo(callerNumber, callerName));
                            var calledContact = Device.CreateContact(new ContactInfo(calledNumber, calledName));

                            // The leg id of the chosen record identifies the item; Duration is
                            // read as milliseconds, so 65000 gives 65 seconds.
                            return new CallHistoryItem(this, item.LegId)
                            {
                                Direction = direction,
                                IsAnswered = !isMissed,
                                Duration = TimeSpan.FromMilliseconds(item.Duration),
                                StartTimeUtc = item.StartTime.ToUniversalTime().DateTime,
                                CalledContact = calledContact,
                                CallerContact = callerContact
                            };
                        })
                        .ToArray();

                    return rv;
                });
            }
        }

        /// <summary>
        /// Returns null for any feature type other than these three.
        /// </summary>
        public override IFeature GetFeature(FeatureType type)
        {
            switch (type)
            {
                case FeatureType.Telephony:
                    return _telephonyFeature;
                case FeatureType.CallHistory:
                    return _callHistoryFeature;
                case FeatureType.Peer:
                    return _peerFeature;
            }

            return null;
        }

        /// <summary>
        /// Loading opens no connection; the first keep-alive run does that.
        /// </summary>
        protected override Task<object> InnerLoad(DeviceLoadInfo cfg)
        {
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Unloading drops the connection and reports Offline, while a failed keep-alive reports
        /// NoMonitor.
        /// </summary>
        protected override Task InnerUnload(bool reset)
        {
            return DropConnection(HookState.Offline);
        }

        private class GotoTelephonyFeature : TelephonyFeature<GotoDevice>
        {
            /// <summary>
            /// Maps event state names, ignoring case, to call states. Names not listed become None
            /// and are ignored, RINGING is later turned into Ringing for incoming calls, and the
            /// three Dialing entries are ignored as well.
            /// </summary>
            private static readonly Dictionary<string, CallState> CallStateMap =
                new Dictionary<string, CallState>(StringComparer.OrdinalIgnoreCase)
                {
                    { "ANSWERED", CallState.Connected },
                    { "HUNGUP", CallState.Disconnected },
                    { "RINGING", CallState.Ringback },
                    { "CREATED", CallState.Dialing },
                    { "BRIDGED", CallState.Dialing },
                    { "UNBRIDGED", CallState.Dialing }
                };

            public GotoTelephonyFeature(GotoDevice device) : base(device)
            {
            }

            public override Call CreateCall(CallUpdateInfo info)
            {
                return new GotoCall(this, info);
            }

            /// <summary>
            /// Starts the call on the given line with auto-answer set and returns null instead of a
            /// Call; in this class hub entries come only from ProcessCallEvent.
            /// </summary>
            protected override Task<Call> InnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null)
            {
                return Device.Connection.ReaderLockForResult(async r =>
                {
                    await r.RestClient.InitiateCall(new InitiateCallDto
                    {
                        AutoAnswer = true,
                        DialString = destination.DialString,
                        From = new FromDto
                        {
                            LineId = dialingEndpoint.LineId,
                        }
                    });

                    return (Call)null;
                });
            }

            public override Task<Call> FeatureCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                throw new NotImplementedException();
            }

            public override Task<Call> PickupCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                throw new NotImplementedException();
            }

            protected override Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint)
            {
                throw new NotImplementedException();
            }

            public override Task Hangup(Call call)
            {
                throw new NotImplementedException();
            }

            public override Task Hold(Call call)
            {
                throw new NotImplementedException();
            }

            protected override Task InnerUnhold(Call call)
            {
                throw new NotImplementedException();
            }

            public override Task Deflect(Call call, PreparedNumber destination)
            {
                throw new NotImplementedException();
            }

            public override Task TransferComplete(Call heldcall, Call call)
            {
                throw new NotImplementedException();
            }

            public override Task Conference(Call heldcall, Call call)
            {
                throw new NotImplementedException();
            }

            internal void ProcessCallEvent(CallEventDto callEvent)
            {
                // Only the exact, case-sensitive value recipient marks a call as outgoing.
                bool isOutgoing = callEvent.Data.Direction == "recipient";
                string legId = callEvent.Data.LegId.ToString();

                // The hub key is a phone number rather than the leg id: the caller number for
                // outgoing events and the callee number otherwise, so every leg event with that
                // number updates the same hub call.
                string callId = isOutgoing
                    ? callEvent.Data?.Caller.Number
                    : callEvent.Data?.Callee.Number;

                // Events without a number share the placeholder key #.
                if (callId.IsNullOrEmpty())
                {
                    callId = "#";
                }

                CallState callState = CallStateMap.GetValueOrDefault(callEvent.Data.State, CallState.None);

                if (callState == CallState.None)
                {
                    return;
                }

                // Setup states stop here, so CREATED, BRIDGED and UNBRIDGED never create or change
                // a hub call.
                if (callState == CallState.Dialing)
                {
                    return;
                }

                var hubCall = CallHub.GetCallById(callId) as GotoCall;

                // A hangup only removes this leg; the hub call is removed once no recorded leg
                // remains, and a hangup for a key not in the hub is ignored.
                if (callState == CallState.Disconnected)
                {
                    if (hubCall != null)
                    {
                        hubCall.CallLegs.Remove(legId);

                        if (!hubCall.CallLegs.Any())
                        {
                            CallHub.RemoveCallByHostId(hubCall.HostId);
                        }
                    }

                    return;
                }

                string callerTel = callEvent.Data?.Caller.Number;
                string callerDisplayName = callEvent.Data?.Caller.Name;
                string calledTel = callEvent.Data?.Callee.Number;
                string calledDisplayName = callEvent.Data?.Callee.Name;
                string ani = callEvent.Data?.Ani ?? "";

                // For outgoing events the ANI is split into name and number: Front Desk <1001>
                // gives called name Front Desk and called number 1001, replacing the callee
                // fields.
                if (isOutgoing && ani.Contains("<"))
                {
                    calledDisplayName = ani.Substring(0, ani.IndexOf("<")).Trim();
                    var idx = ani.IndexOf("<") + 1;
                    ani = ani.Substring(idx, ani.IndexOf(">") - idx);
                    calledTel = ani;
                }

                if (callerDisplayName == "Unknown")
                {
                    callerDisplayName = "";
                }

                if (calledDisplayName == "Unknown")
                {
                    calledDisplayName = "";
                }

                Contact callerContact = Device.CreateContact(new ContactInfo(callerTel, callerDisplayName));

                Contact calledContact = Device.CreateContact(new ContactInfo(calledTel, calledDisplayName));

                // The map turns RINGING into Ringback; an incoming call is switched to Ringing so
                // it shows as ringing here rather than ringing out.
                if (callState == CallState.Ringback && !isOutgoing)
                {
                    callState = CallState.Ringing;
                }

                // The StateObject payload carries the leg id; GotoCall.Update records it in
                // CallLegs, which the hangup branch above checks.
                CallHub.UpdateCall(
                    new CallUpdateInfo(callId, callState)
                    {
                        Direction =
                            isOutgoing ? CallDirection.Outgoing : CallDirection.Incoming,
                        Called = calledContact,
                        Caller = callerContact,
                        Data = new GotoCall.StateObject
                        {
                            CallId = callId,
                            LegId = legId,
                            Participant = callEvent.Data.Participant,
                        }
                    });
            }
        }
    }
}
