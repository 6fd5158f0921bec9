/*
 * Connects an account to the host's device framework. A keep-alive step lazily opens one
 * connection, made of a REST client and a websocket client, and holds it in an async-locked slot
 * that peer and call history fetches read through. Websocket messages are routed by type to the
 * peer or telephony feature, and phone events become call updates on the CallHub. Unloading, or
 * any failure during keep-alive, disconnects and disposes the connection and reports the new hook
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Device.Zoom.Client;
using Device.Zoom.Client.DTO;
using Device.Zoom.Client.WsDTO;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.OAuth;
using IXRIRIX.Common.Platform;
using DataDirection = IXRIRIX.Common.DataDirection;
using DeviceType = IXRIRIX.Common.DeviceType;

namespace Device.Zoom {
    [DeviceDescription("Zoom", DeviceType = DeviceType.Zoom)]
    public class ZoomDevice : DeviceBase {
        /// <summary>
        /// Shares the provider's tag, so token refresh here passes the same tag as the provider's
        /// OAuth calls.
        /// </summary>
        private const string Tag = ZoomProvider.Tag;
        private readonly ZoomTelephonyFeature _telephonyFeature;
        private readonly ZoomCallHistoryFeature _callHistoryFeature;
        private readonly ZoomPeerFeature _peerFeature;

        /// <summary>
        /// Read from branding on first use and then reused by every later connection attempt.
        /// </summary>
        private static Lazy<string> WebsocketUrl { get; } = new Lazy<string>(() =>
            Branding.Current.GetString("WebsocketServerString")
        );

        #region private classes

        /// <summary>
        /// Bundles the two clients that make up one live connection. Die ends the websocket
        /// session, and Dispose then frees both clients. The null checks let either client be
        /// absent.
        /// </summary>
        private class ZoomConnectionObject: IDisposable {
            public ZoomClient RestClient { get; }
            public ZoomWsClient WsClient { get; }

            public ZoomConnectionObject(ZoomClient restClient, ZoomWsClient wsClient) {
                RestClient = restClient;
                WsClient = wsClient;
            }

            /// <summary>
            /// Yields an already completed task when there is no websocket client, so callers can
            /// always await the result.
            /// </summary>
            public Task Die() {
                return WsClient?.Disconnect() ?? Task.CompletedTask;
            }

            public void Dispose() {
                RestClient?.Dispose();
                WsClient?.Dispose();
            }
        }

        /// <summary>
        /// Holds the current connection, or null when none is open. It is replaced through
        /// UpdateObject or UpdateObjectForResult and read through ReaderLockForResult.
        /// </summary>
        private AsyncLocked<ZoomConnectionObject> Connection { get; } = new AsyncLocked<ZoomConnectionObject>();

        #endregion

        #region overrides

        /// <summary>
        /// Returns the feature instances built in the constructor; unsupported feature types get
        /// null.
        /// </summary>
        public override IFeature GetFeature(FeatureType type) {
            switch (type) {
                case FeatureType.Telephony: return _telephonyFeature;
                case FeatureType.CallHistory: return _callHistoryFeature;
                case FeatureType.Peer: return _peerFeature;
                default: return null;
            }
        }

        #endregion

        public ZoomDevice()
            : base(DeviceType.Zoom) {
            _telephonyFeature = new ZoomTelephonyFeature(this);
            _peerFeature = new ZoomPeerFeature(this);
            _callHistoryFeature = new ZoomCallHistoryFeature(this);
        }

        /// <summary>
        /// Marks the device ready and on-hook only when this call opened a new connection; an
        /// existing connection leaves the state untouched. Any failure tears the connection down
        /// with HookState.Failed before the exception is rethrown.
        /// </summary>
        protected override async Task KeepAliveProc(DeviceBase.KeepAliveState arg) {
            try {
                if(await CreateConnectionIfNeeded())
                    ReadyState(true, HookState.OnHook);
            }
            catch {
                await DropConnection(HookState.Failed);
                throw;
            }
        }

        /// <summary>
        /// Nothing is loaded here; the connection is opened later by KeepAliveProc.
        /// </summary>
        protected override Task<object> InnerLoad(DeviceLoadInfo cfg) {
            return Task.FromResult(null as object);
        }

        protected override Task InnerUnload(bool reset) {
            return DropConnection(HookState.Offline);
        }

        /// <summary>
        /// The websocket is disconnected first, and a failed disconnect is only logged. Both
        /// clients are disposed either way, and the lambda returns null in place of the old object.
        /// Only then is the ready state cleared with the given hook state, for example Offline on
        /// unload or Failed after a keep-alive error.
        /// </summary>
        private async Task DropConnection(HookState hookState) {
            await Connection.UpdateObject(async (o) => {
                try {
                    await (o?.Die() ?? Task.CompletedTask);
                }
                catch(Exception ex) {
                    Logger.Exception(ex);
                }
                finally {
                    o?.Dispose();
                }

                return null;
            });

            ReadyState(false, hookState);
        }

        /// <summary>
        /// Yields true only when a new connection was built; if one already exists it is kept and
        /// false is returned. The REST client is checked by requesting the current user before the
        /// websocket is opened, so an unusable token fails before any socket work. On failure, both
        /// partly built clients are disposed and the exception propagates to the caller.
        /// </summary>
        private Task<bool> CreateConnectionIfNeeded() {
            return Connection.UpdateObjectForResult(
                async (old) => {
                    if(old != null)
                        return old.CreateTuple2(false);

                    ZoomClient restClient = null;
                    ZoomWsClient wsClient = null;
                    try {
                        // The refresh callback ignores the expired token and fetches a new one
                        // through the OAuth flow with the provider's parameters. Every request and
                        // response is written to the data log under the device type.
                        restClient = new ZoomClient(LoadInfo.AccessToken, async token => await OAuthFlow.RefreshTokenFromPreferences(ZoomProvider.GetOAuthParams(), Tag),
                            "https://api.zoom.us/v2",
                            HttpClientFactory.Default.CreateHttpClient(handler =>
                                new HttpClientLoggingHandler2(handler,
                                    rq => { DataLogger.Log(DeviceType.ToString(), DataDirection.Sent, rq); },
                                    rp => { DataLogger.Log(DeviceType.ToString(), DataDirection.Received, rp); }
                                )
                            )
                        );

                        await restClient.GetUser("me");

                        wsClient = new ZoomWsClient(
                            LoadInfo.AccessToken.Value, WebsocketUrl.Value,
                            s => { DataLogger.Log(DeviceType.ToString(), DataDirection.Received, s); }
                        );

                        // Assigned before Connect so that messages arriving as soon as the socket
                        // opens already reach the router.
                        wsClient.MessageHandler = MessageHandler;

                        await wsClient.Connect();
                    }
                    catch(Exception ex) {
                        Logger.Exception(ex);

                        restClient?.Dispose();
                        wsClient?.Dispose();

                        throw;
                    }

                    // Owner contacts are rebuilt from load info on each new connection. The
                    // internal one carries the internal number, name, department and email; the
                    // external one carries only the external number and the name.
                    OwnerContactInt = CreateContact(new ContactInfo {
                        Tel = LoadInfo.InternalTel,
                        DisplayName = LoadInfo.OwnerName,
                        InternalInfo = new ContactInfo.InternalContactInfo {
                            Department = LoadInfo.Department,
                            Email = LoadInfo.Email
                        }
                    });
                    OwnerContactExt = CreateContact(new ContactInfo(LoadInfo.ExternalTel, LoadInfo.OwnerName, null));

                    return new ZoomConnectionObject(restClient, wsClient).CreateTuple2(true);
                }
            );
        }

        /// <summary>
        /// User events go to the peer feature and phone events to the telephony feature; messages
        /// of any other type are ignored.
        /// </summary>
        private void MessageHandler(object obj) {
            switch(obj) {
                case UserEventDto userEvent:
                    _peerFeature.ProcessUserEvent(userEvent);
                    break;

                case PhoneEventDto phoneEvent:
                    _telephonyFeature.ProcessPhoneEvent(phoneEvent);
                    break;
            }
        }

        #region peer feature

        private class ZoomPeerFeature: PeerFeature<ZoomDevice> {
            public ZoomPeerFeature(ZoomDevice parent)
                : base(parent) { }

            /// <summary>
            /// Every monitor request is answered with MonitorResult.Invalid, and unmonitoring has
            /// nothing to undo.
            /// </summary>
            protected override Task<MonitorResult> InnerMonitorPeer(Peer peer) {
                return Task.FromResult(MonitorResult.Invalid);
            }

            protected override Task InnerUnmonitorPeer(Peer peer) {
                return Task.CompletedTask;
            }

            public override Task<Peer[]> FetchPeers() {
                return Device.Connection.ReaderLockForResult(async (r) => {
                    var contacts = await r.RestClient.GetPhoneUsers();

                    // Each phone user becomes a peer keyed by its user id. Its contact is built
                    // from the extension number and name, and the email is passed alongside.
                    return contacts.Users.ToEnumerableWithNullCheck().Select(s =>
                            new Peer(this, s.Id, Device.CreateContact(new ContactInfo(s.ExtensionNumber, s.Name,
                                null)), null, s.Email))
                        .ToArray();
                });
            }

            public override Task<Peer> FetchPeerById(string id) {
                throw new NotImplementedException();
            }

            internal void ProcessUserEvent(UserEventDto userEvent) {
                switch(userEvent.Event) {
                    case "user.presence_status_updated": {
                        break;
                    }

                    case "user.signed_in": {
                        break;
                    }
                }
            }
        }

        #endregion

        #region call history feature

        private class ZoomCallHistoryFeature: CallHistoryFeature<ZoomDevice> {
            public ZoomCallHistoryFeature(ZoomDevice device)
                : base(device) { }

            public override Task<CallHistoryItem[]> FetchCallHistory() {
                return Device.Connection.ReaderLockForResult(async (r) => {
                    var items = await r.RestClient.GetUserCallLogs("me");

                    // Direction is Incoming only for an "inbound" value in any letter case;
                    // anything else counts as Outgoing. IsAnswered depends only on duration, so a
                    // record with duration 0 is unanswered and one with duration 1 is answered.
                    return items.CallLogs.ToEnumerableWithNullCheck().Select(s =>
                            new CallHistoryItem(this, s.Id) {
                                CalledContact = Device.CreateContact(new ContactInfo(s.CalleeNumber, s.CalleeName, null)),
                                CallerContact = Device.CreateContact(new ContactInfo(s.CallerNumber, s.CallerName, null)),
                                Direction = s.Direction.Equals("inbound", StringComparison.OrdinalIgnoreCase)
                                    ? CallDirection.Incoming
                                    : CallDirection.Outgoing,
                                StartTimeUtc = s.DateTime.UtcDateTime,
                                IsAnswered = s.Duration > 0,
                                Duration = TimeSpan.FromMilliseconds(s.Duration)
                            }
                        )
                        .ToArray();
                });
            }
        }

        #endregion

        #region telephony feature

        private class ZoomTelephonyFeature: TelephonyFeature<ZoomDevice> {
            public ZoomTelephonyFeature(ZoomDevice device)
                : base(device) { }

            /// <summary>
            /// Calls created here are ZoomCall instances, which drop most actions from the base
            /// action set.
            /// </summary>
            public override Call CreateCall(CallUpdateInfo info) {
                return new ZoomCall(this, info);
            }

            /// <summary>
            /// The dial string is appended to a custom URL that is opened in the browser, and no
            /// Call is returned. This feature adds calls to the CallHub only in ProcessPhoneEvent.
            /// </summary>
            protected override Task<Call> InnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null) {
                Platform.Current.OpenUrlInBrowser("zoomphonecall://" + destination.DialString + "?cat=seccall");

                return Task.FromResult(null as Call);
            }

            public override Task<Call> FeatureCall(PreparedNumber destination, DialingEndpoint dialingEndpoint) {
                throw new NotImplementedException();
            }

            public override Task<Call> PickupCall(PreparedNumber destination, DialingEndpoint dialingEndpoint) {
                throw new NotImplementedException();
            }

            protected override Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint) {
                throw new NotImplementedException();
            }

            public override Task Hangup(Call call) {
                throw new NotImplementedException();
            }

            public override Task Hold(Call call) {
                throw new NotImplementedException();
            }

            protected override Task InnerUnhold(Call call) {
                throw new NotImplementedException();
            }

            public override Task Deflect(Call call, PreparedNumber destination) {
                throw new NotImplementedException();
            }

            public override Task TransferComplete(Call heldcall, Call call) {
                throw new NotImplementedException();
            }

            public override Task Conference(Call heldcall, Call call) {
                throw new NotImplementedException();
            }

            /// <summary>
            /// Maps event names to call states, ignoring letter case. The callee_* events are
            /// treated as incoming and the caller_* events as outgoing. Any unlisted event falls
            /// back to CallState.Update.
            /// </summary>
            private static readonly Dictionary<string, CallState> CallStateMap = new Dictionary<string, CallState>(
                StringComparer.OrdinalIgnoreCase) {
                { "phone.callee_answered", CallState.Connected },
                { "phone.callee_ended", CallState.Disconnected },
                { "phone.callee_missed", CallState.Disconnected },
                { "phone.callee_rejected", CallState.Disconnected },
                { "phone.callee_ringing", CallState.Ringing },
                { "phone.caller_connected", CallState.Connected },
                { "phone.caller_ended", CallState.Disconnected },
                { "phone.caller_ringing", CallState.Ringback }
            };

            /// <summary>
            /// Turns one phone event into a CallHub change keyed by the event's call id.
            /// </summary>
            internal void ProcessPhoneEvent(PhoneEventDto phoneEvent) {
                var callId = phoneEvent.Payload.Object.CallId;
                var state = CallStateMap.GetValueOrDefault(phoneEvent.Event, CallState.Update);
                // Ended, missed and rejected calls are removed from the hub at once, before any
                // numbers are read.
                if(state == CallState.Disconnected) {
                    CallHub.RemoveCallByHostId(callId);
                    return;
                }

                // The first 12 characters are exactly "phone.callee". For example,
                // "phone.callee_ringing" yields an incoming Ringing call and
                // "phone.caller_ringing" yields an outgoing Ringback call.
                var isIncomingCall = phoneEvent.Event.Left(12) == "phone.callee";

                // An incoming call takes the caller's phone number and the callee's extension; an
                // outgoing call takes the caller's extension and the callee's phone number.
                var callerNumber = isIncomingCall
                    ? phoneEvent.Payload.Object.Caller.PhoneNumber
                    : phoneEvent.Payload.Object.Caller.ExtensionNumber;
                var calledNumber = isIncomingCall
                    ? phoneEvent.Payload.Object.Callee.ExtensionNumber
                    : phoneEvent.Payload.Object.Callee.PhoneNumber;

                var callerId = Device.CreateContact(new ContactInfo(callerNumber));
                var calledId = Device.CreateContact(new ContactInfo(calledNumber));

                // Every event that is not a disconnect, including unmapped ones sent as Update,
                // passes direction and both contacts to the hub.
                CallHub.UpdateCall(
                    new CallUpdateInfo(callId, state) {
                        Direction = (isIncomingCall ? CallDirection.Incoming : CallDirection.Outgoing),
                        Called = calledId,
                        Caller = callerId
                    }
                );
            }
        }

        #endregion
    }
}
