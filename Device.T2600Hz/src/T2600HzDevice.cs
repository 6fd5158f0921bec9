/*
 * Connects a device to a telephony platform through a REST client and a websocket client, and
 * exposes telephony, call-history and peer features. KeepAliveProc builds the connection lazily
 * through CreateConnectionIfNeeded, which stores a connection object in an AsyncLocked holder.
 * DropConnection clears that holder on unload or on failure. The features reach the REST client
 * through reader locks on the same holder, so they depend on a connection having been built.
 * Websocket call events flow into the telephony feature's ProcessCallEvent, which turns event
 * names into call states and updates CallHub.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Device.T2600Hz.Client;
using Device.T2600Hz.Client.DTO;
using Device.T2600Hz.Client.WsDTO;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Networking;

namespace Device.T2600Hz;

[DeviceDescription("T2600Hz", DeviceType = DeviceType.T2600Hz)]
public class T2600HzDevice : DeviceBase {
    /// <summary>
    /// The features are created once in the constructor with this device as parent, and GetFeature
    /// hands out these same instances.
    /// </summary>
    private readonly T2600HzTelephonyFeature _telephonyFeature;
    private readonly T2600HzCallHistoryFeature _callHistoryFeature;
    private readonly T2600HzPeerFeature _peerFeature;

    /// <summary>
    /// Any feature type other than these three yields null.
    /// </summary>
    public override IFeature GetFeature(FeatureType type) {
        return type switch {
            FeatureType.Telephony => _telephonyFeature,
            FeatureType.CallHistory => _callHistoryFeature,
            FeatureType.Peer => _peerFeature,
            _ => null
        };
    }

    /// <summary>
    /// Loading does no work here; the connection is built later by the keep-alive procedure.
    /// </summary>
    protected override Task<object> InnerLoad(DeviceLoadInfo cfg) {
        return Task.FromResult((object)null);
    }

    /// <summary>
    /// Unloading always tears down the connection and reports the device offline, whatever the
    /// reset flag says.
    /// </summary>
    protected override Task InnerUnload(bool reset) {
        return DropConnection(HookState.Offline);
    }

    /// <summary>
    /// Holds the one live connection object, or null while disconnected; every read and write of
    /// the connection in this class goes through this holder.
    /// </summary>
    private AsyncLocked<T2600HzConnectionObject> Connection { get; } = new AsyncLocked<T2600HzConnectionObject>();

    public T2600HzDevice(): base(DeviceType.T2600Hz) {
        _telephonyFeature = new T2600HzTelephonyFeature(this);
        _peerFeature = new T2600HzPeerFeature(this);
        _callHistoryFeature = new T2600HzCallHistoryFeature(this);
    }

    /// <summary>
    /// A device-ready OnHook state is reported only on the tick that actually builds a new
    /// connection, not on ticks that reuse one. On any failure the connection is dropped with
    /// Failed state and the exception is rethrown to the caller.
    /// </summary>
    protected override async Task KeepAliveProc(KeepAliveState arg) {
        try {
            if (await CreateConnectionIfNeeded()) {
                ReadyState(true, HookState.OnHook);
            }
        } catch {
            await DropConnection(HookState.Failed);
            throw;
        }
    }

    /// <summary>
    /// Replaces the held connection with null: it stops the websocket through Die, disposes the
    /// clients, logs teardown errors instead of throwing them, then reports not ready with the
    /// given hook state. With no connection held, the null checks skip the teardown and only the
    /// state is reported.
    /// </summary>
    private async Task DropConnection(HookState hookState) {
        await Connection.UpdateObject(async o => {
            try {
                try {
                    await (o?.Die() ?? Task.CompletedTask);
                    o?.Dispose();
                }
                catch (Exception e) {
                    Logger.Exception(e);
                }
            }
            finally {
                o?.Dispose();
            }

            return null;
        });

        ReadyState(false, hookState);
    }

    /// <summary>
    /// The first tuple item says whether a new connection was built; the second becomes the held
    /// object. An existing connection is returned unchanged with false.
    /// </summary>
    private Task<bool> CreateConnectionIfNeeded() {
        return Connection.UpdateObjectForResult(async old => {
            if (old != null) {
                return Tuple.Create(false, old);
            }

            // Declared before the try so the catch can dispose whichever clients were created
            // before a failure.
            T2600HzClient restClient = null;
            T2600HzWsClient wsClient = null;
            var token = LoadInfo.AccessToken.Value;
            var accountId = LoadInfo.Domain;
            var username = LoadInfo.Username;
            var host = LoadInfo.Host;
            UserDto me = null;

            try {
                // REST traffic in both directions is written to DataLogger under the device type
                // name.
                restClient = new T2600HzClient(token, accountId, host,
                    HttpClientFactory.Default.CreateHttpClient(handler => new HttpClientLoggingHandler2(handler,
                        s => DataLogger.Log(DeviceType.ToString(), DataDirection.Sent, s),
                        s => DataLogger.Log(DeviceType.ToString(), DataDirection.Received, s))));

                // The user record fetched for the configured username supplies the Id that later
                // filters call events by owner and selects call history and the own photo.
                var getMeResponse = await restClient.GetUser(username);
                me = getMeResponse.User;
                var websocketServer = Branding.Login.WebsocketServer.Value;
                wsClient = new T2600HzWsClient(websocketServer,
                    s => DataLogger.Log(DeviceType.ToString(), DataDirection.Received, s));
                // Only event messages are acted on, and they are passed along with the user record
                // captured here.
                wsClient.MessageHandler = o => {
                    if (o is ResponseDto) {

                    }
                    else if (o is EventDto dto) {
                        _telephonyFeature.ProcessCallEvent(dto.CallEvent, me);
                    }
                };
                // The connection must be open before subscribing; the subscriptions cover exactly
                // the event names in the telephony feature's CallStateMap.
                await wsClient.Connect();
                await wsClient.Subscribe(token, accountId, "call.CHANNEL_CREATE.*");
                await wsClient.Subscribe(token, accountId, "call.CHANNEL_ANSWER.*");
                await wsClient.Subscribe(token, accountId, "call.CHANNEL_DESTROY.*");
                await wsClient.Subscribe(token, accountId, "call.CHANNEL_HOLD.*");
                await wsClient.Subscribe(token, accountId, "call.CHANNEL_UNHOLD.*");
                await wsClient.Subscribe(token, accountId, "call.CHANNEL_BRIDGE.*");
                await wsClient.Subscribe(token, accountId, "call.PARK_PARKED.*");
                await wsClient.Subscribe(token, accountId, "call.PARK_RETRIEVED.*");
                await wsClient.Subscribe(token, accountId, "call.PARK_ABANDONED.*");
            }
            catch (Exception e) {
                // On any failure both clients are disposed, the holder stays null, and the
                // exception reaches KeepAliveProc, which drops the connection.
                Logger.Exception(e);
                restClient?.Dispose();
                wsClient?.Dispose();
                throw;
            }

            // Owner contacts are set only after both clients are up and subscribed.
            OwnerContactInt = CreateContact(new ContactInfo {
                Tel = LoadInfo.InternalTel,
                DisplayName = LoadInfo.OwnerName,
                InternalInfo = new ContactInfo.InternalContactInfo {
                    Department = LoadInfo.Department,
                    Email = LoadInfo.Email
                }
            });
            OwnerContactExt = CreateContact(new ContactInfo(LoadInfo.ExternalTel, LoadInfo.OwnerName));

            // This domain is appended to presence ids to form peer ids.
            var sipDomain = LoadInfo.CustomData["SipDomain"];

            return Tuple.Create(true, new T2600HzConnectionObject(restClient, wsClient, me, sipDomain));
        });
    }

    /// <summary>
    /// Bundles the two clients, the logged-in user and the SIP domain for one connection; Die stops
    /// the websocket and Dispose releases both clients.
    /// </summary>
    class T2600HzConnectionObject : IDisposable {
        public T2600HzClient RestClient { get; }
        public T2600HzWsClient? WsClient { get; }
        public UserDto Me { get; }

        public string SipDomain { get; } = null!;

        public T2600HzConnectionObject(T2600HzClient restClient, T2600HzWsClient wsClient, UserDto me, string sipDomain) {
            RestClient = restClient;
            WsClient = wsClient;
            Me = me;
            SipDomain = sipDomain;
        }

        public Task Die() {
            return WsClient?.Disconnect() ?? Task.CompletedTask;
        }

        public void Dispose() {
            RestClient?.Dispose();
            WsClient?.Dispose();
        }
    }

    class T2600HzPeerFeature : PeerFeature<T2600HzDevice> {
        public T2600HzPeerFeature(T2600HzDevice parent) : base(parent) { }

        /// <summary>
        /// Monitoring is reported as Invalid for every peer, and unmonitoring does nothing.
        /// </summary>
        protected override Task<MonitorResult> InnerMonitorPeer(Peer peer) {
            return Task.FromResult(MonitorResult.Invalid);
        }

        protected override Task InnerUnmonitorPeer(Peer peer) {
            return Task.CompletedTask;
        }

        public override Task<Peer[]> FetchPeers() {
            return Device.Connection.ReaderLockForResult(async r => {
                var getUsersResponse = await r.RestClient.GetUsers();
                return getUsersResponse.Users.ToEnumerableWithNullCheck()
                    .Select(s => {
                        var email = s.Email;
                        var id = s.PresenceId;
                        var tel = s.CallerId?.Internal.Number;
                        return new Peer(this, s.PresenceId + "@" + r.SipDomain, Device.CreateContact(new ContactInfo(id, s.FirstName + " " + s.LastName)), emailAddress: email);
                    }).ToArray();
            });
        }

        /// <summary>
        /// Fetches the whole user list on each call and matches by id; null when nothing matches.
        /// </summary>
        public override async Task<Peer> FetchPeerById(string id) {
            return (await FetchPeers()).FirstOrDefault(p => p.Id == id);
        }

        public override Task<PeerProfile> FetchMyProfile() {
            return FetchProfile();
        }

        /// <summary>
        /// Reverses the peer id mapping by finding the user whose presence id plus "@" plus domain
        /// equals the peer id, then loads that user's photo by the user's own Id. Returns null when
        /// no user matches.
        /// </summary>
        public override async Task<PeerProfile> FetchPeerProfile(Peer peer) {
            var userId = await Device.Connection.ReaderLockForResult(async r => {
                var getUsersResponse = await r.RestClient.GetUsers();
                return getUsersResponse.Users.ToEnumerableWithNullCheck()
                    .FirstOrDefault(s => s.PresenceId + "@" + r.SipDomain == peer.Id)?.Id;
            });
            if (userId == null) return null;
            return await FetchProfile(userId);
        }

        /// <summary>
        /// Without a userId the connected user's own Id is used. Returns null when no photo comes
        /// back; otherwise the profile carries only the photo.
        /// </summary>
        private async Task<PeerProfile> FetchProfile(string userId = null) {
            RawImage image = await Device.Connection.ReaderLockForResult(o => {
                if (userId == null) {
                    userId = o.Me.Id;
                }

                return o.RestClient.GetPhoto(userId);
            });

            if (image == null) return null;


            return new PeerProfile {
                Photo = image
            };
        }
    }

    class T2600HzCallHistoryFeature : CallHistoryFeature<T2600HzDevice> {
        public T2600HzCallHistoryFeature(T2600HzDevice device) : base(device) {
        }

        /// <summary>
        /// Loads the connected user's call records. The caller name is blanked when it is
        /// "unknown", empty, or a suffix of the caller number, so number "5550100" with name "0100"
        /// shows no name. Direction is Incoming only for "inbound" in any letter case; anything
        /// else, null included, counts as Outgoing. A call counts as answered when billing seconds
        /// exceed zero.
        /// </summary>
        public override Task<CallHistoryItem[]> FetchCallHistory() {
            return Device.Connection.ReaderLockForResult(async o => {
                var getCdrsResponse = await o.RestClient.GetCdrs(o.Me.Id);
                return getCdrsResponse.Cdrs.Select(s => {
                        var callerIdName = s.CallerIdName;
                        if (s.CallerIdName == "unknown" || callerIdName.IsNullOrEmpty() || (s.CallerIdNumber?.EndsWith(callerIdName) ?? false)) callerIdName = "";

                        return new CallHistoryItem(this, s.Id) {
                            Direction = s.Direction?.Equals("inbound", StringComparison.OrdinalIgnoreCase) ?? false
                                ? CallDirection.Incoming
                                : CallDirection.Outgoing,
                            StartTimeUtc = s.Iso8601_Combined,
                            CallerContact =
                                Device.CreateContact(new ContactInfo(s.CallerIdNumber, callerIdName)),
                            CalledContact = Device.CreateContact(new ContactInfo(s.CalleeIdNumber,
                                s.CalleeIdName)),
                            Duration = TimeSpan.FromSeconds(s.DurationSeconds),
                            IsAnswered = s.BillingSeconds > 0,
                            IsExternal = true
                        };
                    }
                ).ToArray();
            });
        }
    }

    class T2600HzTelephonyFeature : TelephonyFeature<T2600HzDevice> {
        public T2600HzTelephonyFeature(T2600HzDevice device) : base(device) {
        }

        public override Call CreateCall(CallUpdateInfo info) {
            return new T2600HzCall(this, info);
        }

        /// <summary>
        /// Event names are matched ignoring case; a name missing from the map gets the enum's
        /// default value. All park events count as Disconnected, so a parked leg leaves this
        /// device's calls.
        /// </summary>
        private static readonly Dictionary<string, IXRIRIX.Common.CallState> CallStateMap = new(StringComparer.OrdinalIgnoreCase) {
            {"CHANNEL_CREATE", IXRIRIX.Common.CallState.Dialing},
            {"CHANNEL_ANSWER", IXRIRIX.Common.CallState.Connected},
            {"CHANNEL_DESTROY", IXRIRIX.Common.CallState.Disconnected},
            {"CHANNEL_HOLD", IXRIRIX.Common.CallState.Held},
            {"CHANNEL_UNHOLD", IXRIRIX.Common.CallState.Connected},
            {"CHANNEL_BRIDGE", IXRIRIX.Common.CallState.Connected},
            {"PARK_PARKED", IXRIRIX.Common.CallState.Disconnected},
            {"PARK_RETRIEVED", IXRIRIX.Common.CallState.Disconnected},
            {"PARK_ABANDONED", IXRIRIX.Common.CallState.Disconnected}
        };

        /// <summary>
        /// The platform originates the call from the dialing endpoint, and null is returned; the
        /// call itself appears later through websocket events.
        /// </summary>
        protected override Task<Call> InnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null) {
            return Device.Connection.ReaderLockForResult<Call>(async r => {
                await r.RestClient.MakeCall(dialingEndpoint.Id, destination.DialString);

                return null;
            });
        }

        /// <summary>
        /// Only the call's first connection id is hung up.
        /// </summary>
        public override Task Hangup(Call call) {
            return Device.Connection.ReaderLock(async r => {
                var connectionId = ((T2600HzCall)call).ConnectionIds.FirstOrDefault();
                await r.RestClient.Hangup(connectionId.Value);
            });
        }

        /// <summary>
        /// Blind transfer also acts on the call's first connection id only.
        /// </summary>
        public override Task TransferBlind(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint) {
            return Device.Connection.ReaderLock(async r => {
                await r.RestClient.TransferBlind(((T2600HzCall)call).ConnectionIds.FirstOrDefault().Value, destination.DialString);
            });
        }

        // The platform's call control offers hangup and transfer only.
        public override Task<Call> FeatureCall(PreparedNumber destination, DialingEndpoint dialingEndpoint) => throw new NotSupportedException();

        public override Task<Call> PickupCall(PreparedNumber destination, DialingEndpoint dialingEndpoint) => throw new NotSupportedException();

        protected override Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint) => throw new NotSupportedException();

        public override Task Hold(Call call) => throw new NotSupportedException();

        protected override Task InnerUnhold(Call call) => throw new NotSupportedException();

        public override Task Deflect(Call call, PreparedNumber destination) => throw new NotSupportedException();

        public override Task TransferComplete(Call heldcall, Call call) => throw new NotSupportedException();

        public override Task Conference(Call heldcall, Call call) => throw new NotSupportedException();

        /// <summary>
        /// Events without an owner id or owned by another user are dropped. Calls are keyed by the
        /// call interaction id, so several legs of one interaction update the same call, each leg
        /// tracked as an endpoint.
        /// </summary>
        internal void ProcessCallEvent(CallEventDto callEvent, UserDto me) {
            if (callEvent == null || callEvent.CustomChannelVars.OwnerId == null) {
                return;
            }

            var callInteractionId = callEvent.CustomChannelVars.CallInteractionId.ToString();
            var otherLegCallId = callEvent.CallId.ToString();
            var callstate = CallStateMap.GetValueOrDefault(callEvent.EventName);

#pragma warning disable CS8602
            var presenceIdParts = callEvent.PresenceId?.Split('@');
#pragma warning restore CS8602

            var username = presenceIdParts?[0];

            var ccid = callEvent.CustomSipHeaders?.XKazooAor ?? "";
            if(ccid.IsNullOrEmpty()) {
                ccid = callEvent.ChannelName.Split('/').Last();
            }
            ccid = ccid.SplitLeft("@").StripPrefix("sip:", StringComparison.OrdinalIgnoreCase);

            if (callEvent.CustomChannelVars.OwnerId != me.Id) {
                return;
            }

            // Events whose name was not in CallStateMap stop here.
            if (callstate == IXRIRIX.Common.CallState.None) return;

            var call = (T2600HzCall)CallHub.GetCallById(callInteractionId);
            // A disconnect removes only this leg's endpoint; the call leaves the hub once no AORs
            // remain, so it ends with its last leg. Disconnects for unknown calls are ignored.
            if (callstate == IXRIRIX.Common.CallState.Disconnected) {
                if (call != null) {
                    call.ConnectionIds.Remove(ccid);
                    CallHub.UpdateCall(new CallUpdateInfo(call.HostId, call.CallState) {
                        EndpointRemove = ccid
                    }, UpdateCallAction.AddIfNotExists);

                    if(!call.Aors.Any()) {
                        CallHub.RemoveCallByHostId(call.HostId, true);
                    }
                }
                return;
            }

            // Any direction other than exactly "inbound", null included, is treated as outbound.
            var isOutbound = callEvent.CallDirection != "inbound";

            var otherLegNum = callEvent.OtherLegDestinationNumber;

            var callerIdNum = callEvent.CallerIdNumber;
            var callerIdName = callEvent.CallerIdName;
            
            var otherLegName = "";
            // With no other-leg destination, the callee number is used, or failing that the
            // destination number.
            if (otherLegNum.IsNullOrEmpty()) {
                otherLegNum = callEvent.CalleeIdNumber ?? callEvent.DestinationNumber;
            }

            // For calls with this caller name, caller and callee are swapped and the call is
            // forced incoming.
            var callCameFromPeer = callerIdName == "Device QuickCall";
            if (callCameFromPeer) {
                callerIdNum = callEvent.CalleeIdNumber;
                callerIdName = callEvent.CalleeIdName;
                otherLegNum = callEvent.CallerIdNumber;
                otherLegName = "";
                isOutbound = false;
            }

            // "anonymous" numbers are shown as empty.
            if (callerIdNum == "anonymous") callerIdNum = "";
            if (otherLegNum == "anonymous") otherLegNum = "";

            // Same name rules as the call history: "unknown", empty, or a suffix of the number
            // gives no name.
            if (callerIdName == "unknown" || callerIdName.IsNullOrEmpty() || (callerIdNum?.EndsWith(callerIdName) ?? false)) callerIdName = "";
            if (otherLegName == "unknown" || (otherLegNum?.EndsWith(otherLegName) ?? false)) otherLegName = "";

            var callerContact = Device.CreateContact(new ContactInfo(callerIdNum, callerIdName));
            var otherLegContact =
                Device.CreateContact(new ContactInfo(otherLegNum, otherLegName));

            // An incoming leg in its first state shows as Ringing rather than Dialing.
            if (callstate == IXRIRIX.Common.CallState.Dialing && !isOutbound) {
                callstate = IXRIRIX.Common.CallState.Ringing;
            }

            // The call is added if absent; this leg's endpoint is added, and the event's CallId is
            // stored as the leg's connection id alongside its AOR.
            CallHub.UpdateCall(
                new CallUpdateInfo(callInteractionId, callstate) {
                    Direction = isOutbound ? CallDirection.Outgoing : CallDirection.Incoming,
                    Called = otherLegContact,
                    Caller = callerContact,
                    EndpointAdd = ccid,
                    Data = new T2600HzCall.StateObject {
                        Aor = ccid,
                        ConnectionId = otherLegCallId
                    }
                }, UpdateCallAction.AddIfNotExists);

        }
    }
}
