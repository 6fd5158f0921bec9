/*
 * Connects a device to a CalneTo server through a REST client and a socket client, which are held
 * together in one lock-guarded connection object, and offers telephony, peer and call-history
 * features over that connection. Loading turns the device configuration into connection settings.
 * Each keep-alive pass checks the socket state, drops the connection with a failed hook state when
 * the socket is not connected, and otherwise creates the connection if none exists. Creating a
 * connection fetches the signed-in user, builds the owner's contacts from it, and sends socket
 * call events into the telephony feature, which maps them onto CallHub entries. The implemented
 * feature methods do their REST or socket work under the connection's reader lock, while creation
 * and teardown replace the object through UpdateObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Device.CalneTo.Client;
using Device.CalneTo.Client.RestDTO;
using Device.CalneTo.Client.SocketDTO;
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

namespace Device.CalneTo
{
    /// <summary>
    /// The device keeps no connection object until CreateConnectionIfNeeded succeeds, and it is
    /// marked ready only after the user data has been read and the socket has connected.
    /// </summary>
    [DeviceDescription("CalneTo", DeviceType = DeviceType.CalneTo, Author = "Galnotec")]
    public class CalneToDevice : DeviceBase
    {
        /// <summary>
        /// All three features are built once in the constructor, and GetFeature hands back these
        /// same instances for the device's whole lifetime.
        /// </summary>
        private readonly CalneToTelephonyFeature _telephonyFeature;
        private readonly CalneToPeerFeature _peerFeature;
        private readonly CalneToCallHistoryFeature _callHistoryFeature;

        /// <summary>
        /// Set by UpdateOwner each time a connection is created; FetchMyProfile reads its picture
        /// URL and FetchCallHistory reads its UserId.
        /// </summary>
        public UserDto User { get; internal set; }

        /// <summary>
        /// Holds null while disconnected; readers get the current object and writers swap it, so a
        /// feature call never sees a half-built connection.
        /// </summary>
        private AsyncLocked<ConnectionObject> Connection { get; } = new AsyncLocked<ConnectionObject>();

        /// <summary>
        /// The internal number is used as the id when there is one; otherwise the id is "+"
        /// followed by the first non-internal number, and "@" plus the first phone's SipEndpoint is
        /// appended when a phone exists. Example: internal "12" with SipEndpoint "sip1" gives
        /// "12@sip1"; no internal number and ddi "555" gives tel "+555" and, with no phone, the id
        /// "+555". The out values hand the chosen numbers to the caller as well.
        /// </summary>
        public static string BuildUserId(UserDto dto, out string tel, out string ddi)
        {
            var phone = dto.Phones?.Select(x => x.Value).FirstOrDefault();

            // Null-conditional reads let a user with no Numbers or Phones yield null numbers
            // instead of throwing.
            var numbers = dto.Numbers?.Select(z => z.Value).ToArray();
            tel = numbers?.FirstOrDefault(n => n.Type == "internal")?.NumberNumber;
            ddi = numbers?.FirstOrDefault(n => n.Type != "internal")?.NumberNumber;

            if (tel.IsNullOrEmpty())
            {
                tel = $"+{ddi}";
            }
            return (!tel.IsNullOrEmpty() ? tel : ddi) + (phone != null ? "@" + phone.SipEndpoint : "");
        }

        public CalneToDevice() : base(DeviceType.CalneTo)
        {
            _telephonyFeature = new CalneToTelephonyFeature(this);
            _callHistoryFeature = new CalneToCallHistoryFeature(this);
            _peerFeature = new CalneToPeerFeature(this);
        }

        /// <summary>
        /// Feature types this device does not support return null.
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
                default:
                    return null;
            }
        }

        /// <summary>
        /// A socket that is not connected counts as a failed ping; the connection is then dropped
        /// with HookState.Failed and the exception is rethrown. A later call finds no connection
        /// object and builds a new one.
        /// </summary>
        protected override async Task KeepAliveProc(KeepAliveState arg)
        {
            var state = (CalneToLoadInfo)InitialState;
            try
            {
                // ping
                await Connection.ReaderLock(obj =>
                {
                    // A missing connection is not an error here; CreateConnectionIfNeeded below
                    // creates one.
                    if (obj == null)
                    {
                        return Task.CompletedTask;
                    }
                    if (obj.SocketClient.State != SocketClient.SocketState.Connected)
                    {
                        throw new Exception($"Ping/pong interval exceeded! ({obj.SocketClient.State})");
                    }
                    return Task.CompletedTask;
                }, false);

                // recreate connection if expires
                await CreateConnectionIfNeeded(state);
            }
            catch (Exception e)
            {
                _ = e;
                await DropConnection(HookState.Failed);
                throw;
            }
        }

        protected override Task<object> InnerLoad(DeviceLoadInfo cfg)
        {
            return Task.FromResult<object>(new CalneToLoadInfo
            {
                DeviceId = cfg.Id,
                ApiKey = cfg.Password,
                BaseUrl = cfg.Host.AddPrefix("https://", StringComparison.OrdinalIgnoreCase)
            });
        }

        protected override Task InnerUnload(bool reset)
        {
            return DropConnection();
        }

        /// <summary>
        /// The old object is disposed and replaced with null under the write side of the lock.
        /// ReadyState sits in finally so that the device is reported not ready even when disposal
        /// throws; unloading uses the default Offline state and a failed keep-alive passes Failed.
        /// </summary>
        private async Task DropConnection(HookState hookState = HookState.Offline)
        {
            try
            {
                await Connection.UpdateObject(o =>
                {
                    o?.Dispose();
                    return Task.FromResult<ConnectionObject>(null);
                });
            }
            finally
            {
                ReadyState(false, hookState);
            }
        }

        /// <summary>
        /// Runs entirely inside UpdateObject, so two callers cannot both build a connection. An
        /// existing object is returned unchanged, which leaves a live connection untouched.
        /// </summary>
        private Task CreateConnectionIfNeeded(CalneToLoadInfo state)
        {
            return Connection.UpdateObject(async old =>
            {
                RestClient newHttpClient;
                SocketClient newSocketClient;
                var ownerObject = old;
                if (old == null)
                {
                    // create new connection
                    newHttpClient = await RestClient.Create(state.ApiKey, state.BaseUrl, Branding.CalneTo.UserAgentWithVersion, HttpClientFactory.Default.CreateHttpClient(handler => new HttpClientLoggingHandler2(handler, rq => DataLogger.Log(DeviceType.ToString(), DataDirection.Received, rq), rp => DataLogger.Log(DeviceType.ToString(), DataDirection.Sent, rp))));
                    // The socket client authenticates with the token that the REST client obtained
                    // when it was created, so it has to be built after RestClient.Create
                    // completes.
                    newSocketClient = new SocketClient(state.BaseUrl, newHttpClient.Token, (sevent, sdata) => DataLogger.Log(DeviceType.ToString(), DataDirection.Received, string.Concat(sevent, ":", Environment.NewLine, sdata)), (revent, rdata) => DataLogger.Log(DeviceType.ToString(), DataDirection.Sent, string.Concat(revent, ":", Environment.NewLine, rdata)));
                    try
                    {
                        var user = await newHttpClient.GetUserData();

                        // Owner contacts are built before any socket events can arrive, because
                        // ProcessCall uses OwnerContactInt as the local party.
                        UpdateOwner(user);

                        // The handler is attached before Connect so that events raised once the
                        // socket is up reach ProcessCall.
                        newSocketClient.Call += (sender, args) => _telephonyFeature.ProcessCall(args.CallEvent, args.Call);
                        await newSocketClient.Connect();
                        ReadyState(true, HookState.OnHook);

                        ownerObject = new ConnectionObject
                        {
                            RestClient = newHttpClient,
                            SocketClient = newSocketClient,
                            Info = state
                        };
                    }
                    catch
                    {
                        // If any step fails, both new clients are disposed before the exception
                        // propagates, so a half-built connection is never stored.
                        newSocketClient.Dispose();
                        newHttpClient.Dispose();
                        throw;
                    }
                }

                return ownerObject;
            });
        }

        /// <summary>
        /// Builds two owner contacts: an internal one keyed by the internal number, and an external
        /// one keyed by "+" and the first non-internal number. When the user has no non-internal
        /// number, the branding's default country code with its leading "+" stripped is used
        /// instead; for example, a branding value "+44" yields ddi "44" and an external contact
        /// "+44".
        /// </summary>
        private void UpdateOwner(UserDto user)
        {
            User = user;

            var countryCode = Branding.Current.TryGetStringOrDefault("GeneralDefaultCountryCodeString", "");
            countryCode = countryCode.StripPrefix("+", StringComparison.OrdinalIgnoreCase);

            var numbers = user.Numbers.Values;
            var tel = numbers.FirstOrDefault(n => n.Type == "internal")?.NumberNumber;
            var ddi = numbers.FirstOrDefault(n => n.Type != "internal")?.NumberNumber;

            if (ddi.IsNullOrEmpty())
            {
                ddi = countryCode;
            }

            OwnerContactInt = CreateContact(new ContactInfo(tel, user.FullName)
            {
                FirstName = user.FirstName,
                LastName = user.LastName,
                InternalInfo = new ContactInfo.InternalContactInfo
                {
                    Ddi = ddi,
                    Department = user.Department,
                    Email = user.Email
                }
            });
            OwnerContactExt = CreateContact(new ContactInfo("+" + ddi, user.FullName)
            {
                FirstName = user.FirstName,
                LastName = user.LastName,
                ExternalInfo = new ContactInfo.ExternalContactInfo()
            });
        }

        /// <summary>
        /// Dispose releases the socket client before the REST client, and null-conditional calls
        /// tolerate a partly filled object.
        /// </summary>
        private class ConnectionObject : IDisposable
        {
            public RestClient RestClient { get; set; }

            public SocketClient SocketClient { get; set; }

            public CalneToLoadInfo Info { get; set; }

            public void Dispose()
            {
                this.SocketClient?.Dispose();
                this.RestClient?.Dispose();
            }
        }

        /// <summary>
        /// InnerLoad always sets BaseUrl, so the initializer value only applies to instances
        /// created elsewhere.
        /// </summary>
        private class CalneToLoadInfo
        {
            public string ApiKey { get; set; }

            public string DeviceId { get; set; }

            public string BaseUrl { get; set; } = "https://CalneTo.example";
        }

        private class CalneToPeerFeature : PeerFeature<CalneToDevice>
        {
            /// <summary>
            /// Key under which FetchPeers stores each peer's profile picture URL in its extra
            /// fields; FetchPeerProfile reads it back from there.
            /// </summary>
            private const string PictureUrlExtraField = "PictureUrl@CalneTo";

            public CalneToPeerFeature(CalneToDevice device) : base(device)
            {
            }

            public override Task<Peer> FetchPeerById(string id)
            {
                throw new NotImplementedException();
            }

            public override Task<PeerProfile> FetchMyProfile()
            {
                return FetchProfile(Device.User.ProfilePicture);
            }

            public override Task<PeerProfile> FetchPeerProfile(Peer peer)
            {
                return FetchProfile(peer.ExtraFields?.GetValueOrDefault(PictureUrlExtraField));
            }

            /// <summary>
            /// Returns null without touching the connection when the URL is empty, and also when
            /// the avatar fetch yields no image.
            /// </summary>
            private async Task<PeerProfile> FetchProfile(string url)
            {
                if (url.IsNullOrEmpty())
                {
                    return null;
                }
                var image = await Device.Connection.ReaderLockForResult(o => o.RestClient.FetchAvatar(url), true);
                if (image == null)
                {
                    return null;
                }
                return new PeerProfile
                {
                    Photo = image
                };
            }

            /// <summary>
            /// Requests contact pages of 100, starting at page 1 and going up to page 50, so at
            /// most 5000 contacts are requested. Paging stops early when a page is null or holds
            /// fewer than 100 entries. That check counts the raw page, so entries filtered out
            /// below do not shorten the loop.
            /// </summary>
            public override Task<Peer[]> FetchPeers()
            {
                return Device.Connection.ReaderLockForResult(async o =>
                {
                    var list = new List<Peer>();
                    for (var p = 1; p <= 50; p++)
                    {
                        var items = (await o.RestClient.GetContacts(p, 100)).Data.Contacts;
                        list.AddRange(items.ToEnumerableWithNullCheck().Select(s =>
                        {
                            var userData = s.ReferenceUser;
                            // Contacts with no linked user, and contacts whose user is inactive,
                            // are mapped to null and then removed by the Where filter.
                            if (userData == null)
                            {
                                return null;
                            }
                            if (!userData.Active)
                            {
                                return null;
                            }

                            var name = userData.FullName.Trim();

                            // The peer id is the value returned by BuildUserId, and the internal
                            // number it chose becomes the contact's tel.
                            var id = BuildUserId(userData, out var tel, out var ddi);
                            var contact = Device.CreateContact(new ContactInfo(tel, name) { LastName = userData.LastName, FirstName = userData.FirstName, InternalInfo = new ContactInfo.InternalContactInfo { Email = userData.Email, Department = userData.Department, Location = userData.GroupId } });
                            // The ddi from BuildUserId is overwritten here, so the Peer receives
                            // the email in both of the following arguments.
                            ddi = userData.Email;
                            return new Peer(this, id, contact, userData.Email, ddi, false, new Dictionary<string, string>
                            {
                                { PictureUrlExtraField, userData.ProfilePicture }
                            });
                        }).Where(w => w != null));
                        if (items == null || items.Length < 100)
                        {
                            break;
                        }
                    }
                    return list.ToArray();
                }, true);
            }

            protected override Task<MonitorResult> InnerMonitorPeer(Peer peer)
            {
                throw new NotImplementedException();
            }

            protected override Task InnerUnmonitorPeer(Peer peer)
            {
                throw new NotImplementedException();
            }
        }

        private class CalneToTelephonyFeature : TelephonyFeature<CalneToDevice>
        {
            public CalneToTelephonyFeature(CalneToDevice device) : base(device)
            {
            }

            /// <summary>
            /// Every call the hub creates for this device is a CalneToCall, and ProcessCall depends
            /// on this when it casts CallHub.Calls.
            /// </summary>
            public override Call CreateCall(CallUpdateInfo info)
            {
                return new CalneToCall(this, info);
            }

            /// <summary>
            /// Only sends the request and returns a null Call; the call entry appears when
            /// ProcessCall handles the socket events for the new call.
            /// </summary>
            protected override Task<Call> InnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null)
            {
                return Device.Connection.ReaderLockForResult<Call>(async o =>
                {
                    await o.SocketClient.MakeCall(dialingEndpoint.Id, destination.DialString, "");
                    return null;
                }, true);
            }

            public override Task<Call> FeatureCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                return Device.Connection.ReaderLockForResult<Call>(async o =>
                {
                    await o.SocketClient.MakeCall(dialingEndpoint.Id, destination.DialString, "");
                    return null;
                }, true);
            }

            public override Task<Call> PickupCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                throw new NotImplementedException();
            }

            protected override Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint)
            {
                return Device.Connection.ReaderLock(o => o.SocketClient.Answer(call.HostId, dialingEndpoint.Id), true);
            }

            /// <summary>
            /// The call is removed from CallHub as soon as the hangup request returns, without
            /// waiting for an Ended event.
            /// </summary>
            public override Task Hangup(Call call)
            {
                return Device.Connection.ReaderLockForResult(async o =>
                {
                    await o.SocketClient.Hangup(call.HostId);
                    return CallHub.RemoveCallByHostId(call.HostId, true);
                }, true);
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

            public override Task TransferBlind(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                return Device.Connection.ReaderLockForResult(async o =>
                {
                    await o.SocketClient.TransferBlind(call.HostId, destination);
                    return CallHub.RemoveCallByHostId(call.HostId, true);
                }, true);
            }

            /// <summary>
            /// Starts the consult leg as a new call whose origin is a fresh GUID formatted as 32
            /// hex digits; ProcessCall's Dialing branch then puts other connected calls on hold.
            /// Like MakeCall, it returns null.
            /// </summary>
            public override Task<Call> TransferConsult(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                return Device.Connection.ReaderLockForResult<Call>(async o =>
                {
                    var originOrig = Guid.NewGuid().ToString("N");
                    await o.SocketClient.MakeCall(dialingEndpoint.Id, destination.DialString, originOrig);
                    return null;
                }, true);
            }

            /// <summary>
            /// Only the second call is removed from CallHub; the held call is left for later socket
            /// events to update.
            /// </summary>
            public override Task TransferComplete(Call heldcall, Call call)
            {
                return Device.Connection.ReaderLockForResult(async o =>
                {
                    await o.SocketClient.TransferComplete(heldcall.HostId, call.HostId);
                    return CallHub.RemoveCallByHostId(call.HostId, true);
                }, true);
            }

            public override Task Conference(Call heldcall, Call call)
            {
                throw new NotImplementedException();
            }

            /// <summary>
            /// Server states missing from this map are treated as Disconnected by ProcessCall.
            /// </summary>
            private static readonly Dictionary<Client.SocketDTO.State, CallState> CallStateMap = new Dictionary<Client.SocketDTO.State, CallState>
            {
                { Client.SocketDTO.State.Starting, CallState.Dialing },
                { Client.SocketDTO.State.Ringing, CallState.Ringing },
                { Client.SocketDTO.State.Active, CallState.Connected },
                { Client.SocketDTO.State.Ended, CallState.Disconnected },
            };

            /// <summary>
            /// Maps one socket event onto CallHub. An existing call is matched by any of the
            /// event's non-empty ids, and both ids are then added to that call so later events
            /// under either id still match. The existing call's HostId and direction take
            /// precedence over the event's values.
            /// </summary>
            internal void ProcessCall(CallEvent callEvent, CallDto call)
            {
                var ids = new[] { call.OldCallId, call.CallId }.WhereIsNotNullOrEmpty().ToArray();
                var oldCall = CallHub.Calls.Cast<CalneToCall>().FirstOrDefault(f => ids.Any(f.Ids.Contains));
                if (oldCall != null)
                {
                    foreach (var id in ids)
                    {
                        oldCall.Ids.Add(id);
                    }
                }
                CallState state;
                if (call.State == null)
                {
                    // An event without a state is ignored for an unknown call; for a known call it
                    // keeps the current state, and Held becomes Connected unless OnHold sets it
                    // again below.
                    if (oldCall == null)
                    {
                        return;
                    }
                    state = oldCall.CallState;
                    if (state == CallState.Dialing) state = CallState.Dialing;
                    if (state == CallState.Held) state = CallState.Connected;
                }
                else
                {
                    state = CallStateMap.GetValueOrDefault(call.State.Value, CallState.Disconnected);
                }
                if (call.OnHold)
                {
                    state = CallState.Held;
                }
                // Example: Direction "in" with Originate true still counts as Outgoing, but an
                // existing call keeps whatever direction it already had.
                var direction = call.Direction == "out" || call.Originate ? CallDirection.Outgoing : CallDirection.Incoming;
                direction = oldCall?.Direction ?? direction;
                // On Disconnected, only the event's phone is removed from the call's endpoints.
                // The call leaves the hub once it has no Aors left, so a call that rang on several
                // endpoints stays while one still holds it.
                if (state == CallState.Disconnected)
                {
                    if (oldCall != null)
                    {
                        CallHub.UpdateCall(new CallUpdateInfo(oldCall.HostId, oldCall.CallState) { EndpointRemove = call.PhoneId });
                        if (!oldCall.Aors.Any())
                        {
                            CallHub.RemoveCallByHostId(oldCall.HostId);
                        }
                    }
                    return;
                }
                var ownerContact = Device.OwnerContactInt;
                // An "anonymous" number becomes an empty tel; when the tel is empty, the existing
                // call's remote party is kept, which is null for a new call.
                var name = call.Number == "anonymous" ? "" : call.Number;
                var remoteParty = Device.CreateContact(new ContactInfo(name, call.Name));
                if (remoteParty.Tel.IsNullOrEmpty()) remoteParty = oldCall?.RemoteParty;
                var caller = direction == CallDirection.Outgoing ? ownerContact : remoteParty;
                var called = direction == CallDirection.Outgoing ? remoteParty : ownerContact;

                if (state == CallState.Ringing)
                {
                    // An outgoing Ringing event becomes Dialing when the server originated the
                    // call and Ringback otherwise. Example: State Ringing, Direction "out",
                    // Originate false gives Ringback, with the owner as caller and the remote
                    // party as called.
                    if (direction == CallDirection.Outgoing)
                    {
                        state = call.Originate ? CallState.Dialing : CallState.Ringback;
                    }
                }
                else if (state == CallState.Dialing)
                {
                    // A new dialing call puts every other connected call of this feature on hold,
                    // matching the server's behaviour during consult transfers.
                    var fs = Calls.Where(f => f.HostId != (oldCall?.HostId ?? call.CallId) && f.CallState == CallState.Connected);
                    foreach (var f in fs)
                    {
                        CallHub.UpdateCall(new CallUpdateInfo(f.HostId, CallState.Held));
                    }
                }

                CallHub.UpdateCall(new CallUpdateInfo(oldCall?.HostId ?? call.CallId, state)
                {
                    Direction = direction,
                    Caller = caller,
                    Called = called,
                    EndpointAdd = callEvent == CallEvent.Alerting ? call.PhoneId : null
                });
            }
        }

        private class CalneToCallHistoryFeature : CallHistoryFeature<CalneToDevice>
        {
            public CalneToCallHistoryFeature(CalneToDevice device) : base(device)
            {
            }

            /// <summary>
            /// Fetches pages of 100 calls and stops when the running count reaches the server's
            /// Total, when a page adds nothing, or when 200 items have been read, so with full
            /// pages at most two pages are fetched. Example: a Total of 150 gives 100 entries on
            /// page 1 and 50 on page 2, and the loop then stops.
            /// </summary>
            public override Task<CallHistoryItem[]> FetchCallHistory()
            {
                return Device.Connection.ReaderLockForResult(async o =>
                {
                    var result = new List<CallHistoryItem>();
                    var total = 0;
                    for (var p = 1; ; p++)
                    {
                        var items = await o.RestClient.GetCalls(p, 100);
                        var myId = Device.User.UserId;
                        var add = 0;
                        // The counters are updated inside Select, but AddRange enumerates the
                        // sequence right away, so total and add are current by the time of the
                        // checks below.
                        result.AddRange(items.Data.Calls.ToEnumerableWithNullCheck().Select(s =>
                        {
                            total++;
                            add++;

                            // Direction is judged against the signed-in user, while caller and
                            // called always come from FromNumber and ToNumber; a call counts as
                            // missed if either side's status is "missed".
                            var userDirection = s.FromUserId == myId ? CallDirection.Outgoing : CallDirection.Incoming;

                            var missed = s.FromStatus == "missed" || s.ToStatus == "missed";

                            var numUserDirection = s.FromNumber;
                            var numUserSwapped = s.ToNumber;

                            var caller = Device.CreateContact(new ContactInfo(numUserDirection));
                            var called = Device.CreateContact(new ContactInfo(numUserSwapped));

                            // Duration runs from the attempt time to the end time, both converted
                            // to UTC.
                            var startTime = s.Attempt.Date.UtcDateTime;
                            var endTime = s.End.Date.UtcDateTime;
                            return new CallHistoryItem(this, s.CallEntryId)
                            {
                                StartTimeUtc = startTime,
                                Duration = endTime.Subtract(startTime),
                                Direction = userDirection,
                                CalledContact = called,
                                CallerContact = caller,
                                IsAnswered = !missed
                            };
                        }));

                        if (total >= items.Data.Total || add == 0)
                        {
                            break;
                        }
                        if (total >= 200) break;
                    }

                    return result.ToArray();
                }, true);
            }
        }
    }
}
