/*
 * Connects a device to a cloud calls service through ConnectSDK and feeds its call events into the
 * shared call hub. Loading turns the device configuration into startup info. Each keep-alive then
 * builds or refreshes one connection, made of a token provider, a unified client and a call-event
 * subscription, and keeps it behind an async lock. Incoming events reach ProcessEvent, which maps
 * each event type to a call state and passes it to the telephony feature, which updates or removes
 * calls. Feature operations read the connection under the reader lock, while creation and teardown
 * replace it through the update methods. Unloading, or any keep-alive failure other than an
 * authorization error, deletes the subscription, clears the connection and marks the device not
 * ready.
 */
namespace Device.Caltetix
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.WebSockets;
    using System.Threading.Tasks;
    using ConnectSDK.Common;
    using ConnectSDK.Common.Exceptions;
    using ConnectSDK.Voice.Exceptions;
    using ConnectSDK.Voice.Models.V2.Calls;
    using IXRIRIX.Common;
    using IXRIRIX.Common.AudioPipeLine;
    using IXRIRIX.Common.Core;
    using IXRIRIX.Common.Device;
    using IXRIRIX.Common.Device.Features;
    using IXRIRIX.Common.Exceptions;
    using IXRIRIX.Common.Extensions;
    using IXRIRIX.Common.Logging;
    using IXRIRIX.Common.Misc;
    using IXRIRIX.Common.Pbx;
    using Contact = IXRIRIX.Common.Contacts.Contact;
    using Contacts = IXRIRIX.Common.Contacts;

    [DeviceDescription("Caltetix", DeviceType = DeviceType.Caltetix)]
    public class CaltetixDevice : DeviceBase, IDisposable
    {
        /// <summary>
        /// The three feature instances are created once in the constructor and handed out by
        /// GetFeature, so callers always get the same object for a given feature type.
        /// </summary>
        private readonly CaltetixTelephonyFeature _telephonyFeature;
        private readonly CaltetixPeerFeature _peerFeature;
        private readonly CaltetixCallHistoryFeature _callHistoryFeature;

        /// <summary>
        /// Holds the current connection, or null after DropConnection; feature calls read it
        /// through ReaderLock/ReaderLockForResult, while CreateConnectionIfNeeded and
        /// DropConnection replace it through the update methods.
        /// </summary>
        private AsyncLocked<ConnectionObject> Connection { get; } = new AsyncLocked<ConnectionObject>();

        public CaltetixDevice() : base(DeviceType.Caltetix)
        {
            _telephonyFeature = new CaltetixTelephonyFeature(this);
            _peerFeature = new CaltetixPeerFeature(this);
            _callHistoryFeature = new CaltetixCallHistoryFeature(this);
        }

        /// <summary>
        /// Only Telephony, Peer and CallHistory are served; any other feature type yields null.
        /// </summary>
        public override IFeature GetFeature(FeatureType type)
        {
            switch (type)
            {
                case FeatureType.Telephony:
                    return _telephonyFeature;
                case FeatureType.Peer:
                    return _peerFeature;
                case FeatureType.CallHistory:
                    return _callHistoryFeature;
            }

            return null;
        }

        /// <summary>
        /// Runs on every keep-alive: a newly built connection marks the device ready and off-hook
        /// and skips the probe, while an existing connection is checked by fetching the user
        /// details under the reader lock.
        /// </summary>
        protected override async Task KeepAliveProc(KeepAliveState arg)
        {
            var info = (CaltetixStartupInfo) InitialState;

            try
            {
                var recreated = await CreateConnectionIfNeeded(info);
                if (recreated)
                {
                    ReadyState(true, HookState.OffHook);
                    return;
                }

                await Connection.ReaderLock(async o =>
                    {
                        await o.UnifiedClient.AddressBookClient.GetUserDetails();
                    },
                    true);
            }
            catch (AuthorizeException)
            {
                // Authorization failures are only written to the console and the connection is
                // kept; the next keep-alive's CheckToken decides whether to rebuild it.
                Console.WriteLine("Token expired");
            }
            catch
            {
                // Any other failure tears the connection down, which also marks the device not
                // ready and offline, before the exception is rethrown to the keep-alive caller.
                await DropConnection();
                throw;
            }
        }

        /// <summary>
        ///     Returns true if connection is (re-)created
        /// </summary>
        private Task<bool> CreateConnectionIfNeeded(CaltetixStartupInfo state)
        {
            // The lambda returns a pair: the flag reported to the caller (true when a new
            // connection was built) and the connection object to keep.
            return Connection.UpdateObjectForResult<bool>(
                async old =>
                {
                    SimpleAuthorizationTokenProvider tp = null;

                    // An existing connection is reused unless CheckToken reports that it must be
                    // recreated or the subscription renewal below fails.
                    if (old != null)
                    {
                        tp = old.TokenProvider;
                        var recreate = await tp.CheckToken();

                        if (!recreate)
                        {
                            // Renews when fewer than 300 seconds remain, including when the
                            // subscription has already expired; for example, 240 seconds left is
                            // below 300, so the subscription is renewed, and a failed renewal
                            // forces a full rebuild.
                            var ks = old.SubscriptionExpiryDate - DateTime.UtcNow;
                            if (ks.TotalSeconds < 300)
                            {
                                try
                                {
                                    await old.RenewSubscription();
                                }
                                catch
                                {
                                    recreate = true;
                                }
                            }
                        }

                        if (!recreate)
                            return new Tuple<bool, ConnectionObject>(false, old);
                    }

                    // Deleting the old subscription is best effort; with no old connection the
                    // null-coalescing falls back to a completed task, and errors are swallowed so
                    // that a dead subscription does not block the rebuild.
                    try
                    {
                        await (old?.DeleteSubscription() ?? Task.CompletedTask);
                    }
                    catch
                    {
                        // ignored
                    }

                    // tp is set only when an old connection existed, so a rebuild keeps that token
                    // provider and a first build creates one from the configured client id and
                    // secret.
                    var tokenProvider = tp ?? new SimpleAuthorizationTokenProvider(state.ClientId, state.ClientSecret);

                    await tokenProvider.CheckToken();

                    var unifiedClient = new ConnectSDK.UnifiedClient(tokenProvider);
                    // ProcessEvent is registered as the callback, so every call event for this
                    // subscription flows into the telephony feature.
                    var subscription = await unifiedClient.VoiceClient.CallsClient.CreateSubscription(ProcessEvent);
                    
                    var userDetails = await unifiedClient.AddressBookClient.GetUserDetails();
                    // The signed-in account must match the configured OAuthUserId, otherwise the
                    // build fails with a user-facing error.
                    if (userDetails.Id != state.OAuthUserId) throw new UserFriendlyException("Wrong user");

                    var tel = userDetails.Pbx.Extension;
                    var fullName = userDetails.DisplayName;
                    var extTel = state.ExternalTel;

                    // The internal owner contact uses the PBX extension as its number; the
                    // telephony feature compares event numbers against it to fill in and flag the
                    // owner's side of a call.
                    OwnerContactInt =
                        CreateContact(new Contacts.ContactInfo(tel, fullName)
                        {
                            InternalInfo = new Contacts.ContactInfo.InternalContactInfo()
                            {
                                Email = userDetails.Email,
                                Department = userDetails.Department,
                                ImAddress = userDetails.Messaging.Jid,
                                Ddi = extTel
                            }
                        });

                    // The external owner contact uses the configured external number, which is an
                    // empty string when none is configured.
                    OwnerContactExt =
                        CreateContact(new Contacts.ContactInfo(extTel, fullName));
                    
                    return new Tuple<bool, ConnectionObject>(true, new ConnectionObject(unifiedClient, tokenProvider, subscription, state));
                });
        }

        /// <summary>
        /// Logs each raw event as JSON, then maps its type to a call state; "calling" and "ringing"
        /// become Ringback for outgoing calls and Ringing otherwise, unhold and peer changes both
        /// count as Connected, and unknown event types are ignored.
        /// </summary>
        public void ProcessEvent(CallEvent evt)
        {
            DataLogger.Log(DeviceType.ToString(), DataDirection.Received, evt.SerializeToJson(Newtonsoft.Json.Formatting.None));
            switch (evt.EventType)
            {
                case "calling":
                case "ringing":
                    var st = evt.CallDirection == "outgoing" ? CallState.Ringback : CallState.Ringing;
                    _telephonyFeature.CallEvent(st, evt);
                    break;

                case "callEstablished":
                    _telephonyFeature.CallEvent(CallState.Connected, evt);
                    break;

                case "callHeld":
                    _telephonyFeature.CallEvent(CallState.Held, evt);
                    break;

                case "callUnheld":
                    _telephonyFeature.CallEvent(CallState.Connected, evt);
                    break;

                case "callFinished":
                    _telephonyFeature.CallEvent(CallState.Disconnected, evt);
                    break;

                case "peerChanged":
                    _telephonyFeature.CallEvent(CallState.Connected, evt);
                    break;
            }
        }

        /// <summary>
        /// Reads the client id and secret from custom data by key, so a missing key leaves that
        /// value at its default; KeepAliveProc casts InitialState back to this startup-info type.
        /// </summary>
        protected override Task<object> InnerLoad(DeviceLoadInfo cfg)
        {
            return Task.FromResult<object>(new CaltetixStartupInfo()
            {
                OAuthUserId = cfg.UserId,
                ClientId = cfg.CustomData.GetValueOrDefault("CaltetixClientId"),
                ClientSecret = cfg.CustomData.GetValueOrDefault("CaltetixClientSecret"),
                Server = cfg.Host,
                ExternalTel = cfg.ExternalTel
            });
        }

        protected override Task InnerUnload(bool reset)
        {
            return DropConnection();
        }

        /// <summary>
        /// Replaces the connection with null after a best-effort subscription delete; the finally
        /// block reports not-ready with the given hook state (Offline by default) even if the
        /// update throws.
        /// </summary>
        async Task DropConnection(HookState hookState = HookState.Offline)
        {
            try
            {
                await Connection.UpdateObject(async o =>
                {
                    try
                    {
                        await (o?.DeleteSubscription() ?? Task.CompletedTask);
                    }
                    catch
                    {
                        // ignored
                    }

                    return null;
                });
            }
            finally
            {
                ReadyState(false, hookState);
            }
        }

        /// <summary>
        /// Only the peer feature is disposed here.
        /// </summary>
        public void Dispose()
        {
            _peerFeature?.Dispose();
        }

        class CaltetixStartupInfo
        {
            public string ClientSecret { get; set; }
            public string ClientId { get; set; }
            public string Server { get; set; }
            public string OAuthUserId { get; set; }
            public string ExternalTel { get; set; } = "";
        }

        class CaltetixCallHistoryFeature : CallHistoryFeature<CaltetixDevice>
        {
            public CaltetixCallHistoryFeature(CaltetixDevice device) : base(device)
            {
            }

            /// <summary>
            /// No history is fetched; the result is always an empty array.
            /// </summary>
            public override Task<CallHistoryItem[]> FetchCallHistory()
            {
                return Task.FromResult(new CallHistoryItem[0]);
            }
        }

        /// <summary>
        /// Bundles everything one live session needs; assigning Subscription also recomputes
        /// SubscriptionExpiryDate, which CreateConnectionIfNeeded uses to decide when to renew.
        /// </summary>
        class ConnectionObject
        {
            private Hub _subscription;

            public ConnectionObject(ConnectSDK.UnifiedClient unifiedClient, SimpleAuthorizationTokenProvider tokenProvider, Hub subscription, CaltetixStartupInfo state)
            {
                UnifiedClient = unifiedClient;
                TokenProvider = tokenProvider;
                Subscription = subscription;
                StartupInfo = state;
            }

            public async Task RenewSubscription()
            {
                // The renewed subscription replaces the old one through the setter, so the expiry
                // date moves forward as well.
                Subscription = await UnifiedClient.VoiceClient.CallsClient.RenewSubscription(Subscription.Id);
            }

            public Task DeleteSubscription()
            {
                return UnifiedClient.VoiceClient.CallsClient.DeleteSubscription(Subscription.Id);
            }

            public DateTime SubscriptionExpiryDate { get; private set; }

            public ConnectSDK.UnifiedClient UnifiedClient { get; }

            public SimpleAuthorizationTokenProvider TokenProvider { get; }

            Hub Subscription
            {
                get => _subscription;
                set
                {
                    _subscription = value;
                    // The expiry string is parsed with the invariant culture, read as UTC when it
                    // has no zone and converted to UTC, so it can be subtracted from
                    // DateTime.UtcNow.
                    SubscriptionExpiryDate = DateTime.Parse(_subscription.WhenExpired,
                        System.Globalization.CultureInfo.InvariantCulture,
                        System.Globalization.DateTimeStyles.AdjustToUniversal |
                        System.Globalization.DateTimeStyles.AssumeUniversal);
                }
            }

            public CaltetixStartupInfo StartupInfo { get; }
        }

        class CaltetixPeerFeature : PeerFeature<CaltetixDevice>
        {
            public CaltetixPeerFeature(CaltetixDevice parent) : base(parent)
            {
            }

            /// <summary>
            /// Delegates with a null peer; FetchPeerProfile builds its result without reading the
            /// connection or the peer.
            /// </summary>
            public override async Task<PeerProfile> FetchMyProfile()
            {
                return await FetchPeerProfile(null);
            }

            public override async Task<PeerProfile> FetchPeerProfile(Peer peer)
            {
                return await Device.Connection.ReaderLockForResult(
                    r =>
                    {
                        return Task.FromResult(new PeerProfile
                        {
                            Fullname = "TODO"
                        });
                    });
            }

            protected override Task<MonitorResult> InnerMonitorPeer(Peer peer)
            {
                throw new NotSupportedException();
            }

            protected override Task InnerUnmonitorPeer(Peer peer)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Waits for the address-book contacts inside the reader lock and turns each entry with
            /// a PBX extension into a peer; entries without an extension map to null and are
            /// filtered out, and a missing department becomes an empty string.
            /// </summary>
            public override Task<Peer[]> FetchPeers()
            {
                return Device.Connection.ReaderLockForResult(
                    o =>
                    Task.FromResult(o.UnifiedClient.AddressBookClient.GetContacts()
                        .Result
                        .Results
                        .Select(s =>
                            {
                                if (s.Pbx.Extension == null)
                                    return null;

                                return new Peer(this, s.Id.ToString(), Device.CreateContact(new Contacts.ContactInfo(s.Pbx.Extension, s.DisplayName)
                                {
                                    InternalInfo = new Contacts.ContactInfo.InternalContactInfo()
                                    {
                                        Department = s.Department ?? "",
                                        Email = s.Email
                                    }
                                }), s.Messaging.Jid, s.Email, false);
                            })
                        .Where(w => w != null)
                        .ToArray()));
            }

            public override Task<Peer> FetchPeerById(string id)
            {
                throw new NotSupportedException();
            }
        }

        class CaltetixTelephonyFeature : TelephonyFeature<CaltetixDevice>
        {
            public CaltetixTelephonyFeature(CaltetixDevice device) : base(device)
            {
            }

            /// <summary>
            /// An event names only one remote party (Caller), and the direction decides which side
            /// it fills, with the owner's extension on the other side; for example, an incoming
            /// event from "200" to owner "100" gives caller 200 and called 100 with IsCalledOwner
            /// true, while an outgoing one gives caller 100 and called 200 with IsCallerOwner true.
            /// </summary>
            public void CallEvent(CallState state, CallEvent evt)
            {
                Console.WriteLine($"Id: {evt.CallId}, {evt.EventType}, {evt.CallType}, {evt.CallDirection}, {evt.Caller?.PhoneNumber}");

                string endpointId = null;

                // Any direction other than "outgoing", including null, is treated as incoming.
                var inc = evt.CallDirection != "outgoing";
                var callerNr = inc ? evt.Caller?.PhoneNumber : Device.OwnerContactInt.Tel;
                var callerName = inc ? evt.Caller?.DisplayName : "";
                var calledNr = !inc ? evt.Caller?.PhoneNumber : Device.OwnerContactInt.Tel;
                var calledName = !inc ? evt.Caller?.DisplayName : "";

                // A finished call is removed from the hub by its call id before any contacts are
                // built.
                if (state== CallState.Disconnected)
                {
                    CallHub.RemoveCallByHostId(evt.CallId);
                    return;
                }

                Contact caller = null;
                // A missing remote number leaves that contact null instead of creating an empty
                // one.
                if (callerNr != null)
                {
                    caller = Device.CreateContact(new Contacts.ContactInfo(callerNr, callerName));
                }

                Contact called = null;
                if (calledNr != null)
                {
                    called = Device.CreateContact(new Contacts.ContactInfo(calledNr, calledName));
                }

                var ev = new CallUpdateInfo(evt.CallId, state)
                {
                    Direction = inc ? CallDirection.Incoming : CallDirection.Outgoing,
                    Caller = caller,
                    Called = called,
                    EndpointReplace = endpointId,
                    IsCallerOwner = callerNr == Device.OwnerContactInt.Tel,
                    IsCalledOwner = calledNr == Device.OwnerContactInt.Tel
                };

                CallHub.UpdateCall(ev);
            }

            public override Call CreateCall(CallUpdateInfo info)
            {
                return new CaltetixCall(this, info);
            }

            /// <summary>
            /// Sends the dialing endpoint id and the dial string, then registers the call in the
            /// Dialing state under the returned call id, so that later events with the same id
            /// update this call.
            /// </summary>
            protected override Task<Call> InnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null)
            {
                return Device.Connection.ReaderLockForResult(async r =>
                    {
                        var tel = destination.DialString;
                        var body = new MakeCallBody(dialingEndpoint.Id, tel);
                        var response = await r.UnifiedClient.VoiceClient.CallsClient.MakeCall(body);
                        var call = CallHub.UpdateCall(new CallUpdateInfo(response.CallId, CallState.Dialing)
                        {
                            IsCallerOwner = true,
                            Called = Contact.Create(new Contacts.ContactInfo(tel), false)
                        });

                        return call;
                    });
            }

            public override Task<Call> FeatureCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                throw new NotSupportedException();
            }

            public override Task<Call> PickupCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                throw new NotSupportedException();
            }

            protected override Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Terminates the call by HostId, the service call id under which MakeCall and the
            /// event handlers register calls.
            /// </summary>
            public override Task Hangup(Call call)
            {
                return Device.Connection.ReaderLockForResult(
                    async r =>
                    {
                        await r.UnifiedClient.VoiceClient.CallsClient.TerminateCall(call.HostId);
                        return Task.CompletedTask;
                    });
            }

            /// <summary>
            /// Hold sends no request to the service and completes at once.
            /// </summary>
            public override Task Hold(Call call)
            {
                return Task.CompletedTask;
            }

            protected override Task InnerUnhold(Call call)
            {
                throw new NotSupportedException();
            }

            public override Task Deflect(Call call, PreparedNumber destination)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Transfers the call by HostId to the dial string; the lock result is null because no
            /// new call is created.
            /// </summary>
            public override Task TransferBlind(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                return Device.Connection.ReaderLockForResult<Call>(async r =>
                {
                    var tel = destination.DialString;
                    var transferBody = new TransferCallBody(tel);
                    await r.UnifiedClient.VoiceClient.CallsClient.TransferCall(call.HostId, transferBody);
                    return null;
                });
            }

            /// <summary>
            /// Completes the transfer by merging the active call into the held one: the held call's
            /// id is the target and the request body carries the other call's id.
            /// </summary>
            public override Task TransferComplete(Call heldcall, Call call)
            {
                return Device.Connection.ReaderLock(async r =>
                {
                    var mergeBody = new MergeCallBody(call.HostId);
                    await r.UnifiedClient.VoiceClient.CallsClient.MergeCall(heldcall.HostId, mergeBody);
                });
            }

            public override Task Conference(Call heldcall, Call call)
            {
                throw new NotSupportedException();
            }

        }
    }
}
