/*
 * Implements an XSI device over HTTP by keeping one connection object (client, event channel,
 * startup info and profile) behind an async lock, and running every feature request through that
 * lock with a shared exception handler. A periodic keep-alive pass creates the connection when it
 * is missing or faulted, subscribes to the own user's events, checks the channel for faults and a
 * stale heartbeat, renews subscriptions and, when a token refresh succeeds, drops the connection
 * so the next pass reconnects. A failed pass drops the connection and lengthens the retry delay,
 * while an HTTP 401 erases the password and ends the keep-alive loop. Nested feature classes turn
 * telephony, peer, agent and call history calls into client requests keyed by host call ids.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Device.Xsi.Client;
using Device.Xsi.Client.EventArgs;
using Device.Xsi.Client.Http;
using Device.Xsi.Extensions;
using IXRIRIX.Common;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Core.Providers;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Extensions;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Utils;
using Call = IXRIRIX.Common.Device.Call;
using CallCenter = Device.Xsi.Client.CallCenter;

namespace Device.Xsi
{
    [DeviceDescription("XSI-HTTP", DeviceType = DeviceType.XsiHttp, Author = "Dana Miller")]
    public class HttpXsiDevice : XsiDevice, IDisposable
    {
        /// <summary>
        /// If the channel's last heartbeat is older than this (35 000 ms), the keep-alive pass
        /// throws and the connection is dropped; it is longer than two keep-alive intervals (2 × 15
        /// 000 = 30 000 ms).
        /// </summary>
        private const int HeartbeatCheckTimeout = 35 * 1000;
        /// <summary>
        /// Normal delay between keep-alive passes; it is also the interval handed to the channel's
        /// Initialize and the value the exception delay is reset to after a new connection.
        /// </summary>
        private const int KeepAliveInterval = 15 * 1000;
        /// <summary>
        /// Added to the exception delay after each failed keep-alive pass that is not a 401.
        /// </summary>
        private const int KeepAliveIntervalOnExceptionIncrement = 30 * 1000;
        /// <summary>
        /// The increment is applied only while the delay is below this value, so the last step can
        /// pass it: from 15 000 the delay grows 45 000, 75 000, … 285 000, 315 000 and then stays
        /// at 315 000.
        /// </summary>
        private const int KeepAliveIntervalOnExceptionMaxValue = 300 * 1000;

        /// <summary>
        /// Holds everything belonging to one live connection; it is the value stored in the Xsi
        /// lock and is replaced as a whole when the connection is rebuilt or dropped.
        /// </summary>
        private class HttpXsiObject : IDisposable
        {
            public HttpXsiObject(XsiHttpClient xsi, XsiHttpChannel channel, HttpXsiStartupInfo info)
            {
                Client = xsi;
                Channel = channel;
                StartupInfo = info;
            }

            public Profile Profile { get; set; }
            public XsiHttpClient Client { get; }
            public XsiHttpChannel Channel { get; }
            public HttpXsiStartupInfo StartupInfo { get; }

            /// <summary>
            /// Disposes only the client; full teardown of both client and channel is done by Die.
            /// </summary>
            public void Dispose() { Client?.Dispose(); }

            /// <summary>
            /// Stops the channel and swallows any error from Stop, then disposes client and channel
            /// in finally so both are released even when stopping fails.
            /// </summary>
            public async Task Die()
            {
                try
                {
                    if (Channel != null) await Channel?.Stop();
                }
                catch { }
                finally
                {
                    Client?.Dispose();
                    Channel?.Dispose();
                }
            }
        }

        /// <summary>
        /// Call center agent feature; every request runs on the current connection under the Xsi
        /// lock with XsiExceptionHandler deciding what happens to the connection on failure.
        /// </summary>
        private class HttpAcdFeature : XsiAgentFeature<HttpXsiDevice>
        {
            public HttpAcdFeature(HttpXsiDevice device) : base(device) {}

            public override Task RequestAssistance()
            {
                return Device.Xsi.UpdateObjectOnException(p => p.Client.RequestAssistance(),
                    Device.XsiExceptionHandler);
            }

            /// <summary>
            /// Looks up one directory entry (start 0, count 1) filtered by the adjusted user id,
            /// using the enterprise or group directory according to the profile; First throws when
            /// no user matched, and that exception passes out through the lock helper.
            /// </summary>
            protected override Task<UserAdditionalEnterpriseGroupDetails> GetUser(string userId)
            {
                return Device.Xsi.UpdateObjectForResultOnException(async p =>
                {
                    var profile = p.Profile;
                    var extras = DictionaryUtils.CreateStringDictionaryAndAdd("userId", p.StartupInfo.FixUserId(userId));
                    var res = profile.DirectoryMode == DirectoryMode.Enterprise
                        ? await p.Client.GetEnterpriseDirectories(0, 1, extras)
                        : await p.Client.GetGroupDirectories(0, 1, extras);
                    return res.Users.First();
                }, Device.XsiExceptionHandler);
            }

            /// <summary>
            /// Fetches the agent's DNIS entries for the user id after the startup info's FixUserId
            /// adjustment.
            /// </summary>
            protected override Task<Device.Xsi.Client.ACDDNIS> GetAcdDnis(string userId)
            {
                return Device.Xsi.UpdateObjectForResultOnException(async p =>
                {
                    var fixedUserId = p.StartupInfo.FixUserId(userId);
                    return await p.Client.GetAcdDnis(fixedUserId);
                }, Device.XsiExceptionHandler);
            }

            protected override Task<ACDCallDispostionCodes> GetDispositionCodes(string userId)
            {
                return Device.Xsi.UpdateObjectForResultOnException(async p =>
                {
                    var fixedUserId = p.StartupInfo.FixUserId(userId);
                    return await p.Client.GetDispositionCodes(fixedUserId);
                }, Device.XsiExceptionHandler);
            }
        }

        /// <summary>
        /// Call history feature whose only server request is fetching the call logs on the current
        /// connection.
        /// </summary>
        private class HttpCallHistoryFeature : XsiCallHistoryFeature<HttpXsiDevice>
        {
            public HttpCallHistoryFeature(HttpXsiDevice device) : base(device) {}

            protected override Task<CallLogs> InnerFetchCallHistory()
            {
                return Device.Xsi.UpdateObjectForResultOnException(o => o.Client.GetCallLogs(),
                    Device.XsiExceptionHandler);
            }
        }

        /// <summary>
        /// Telephony feature; each operation addresses calls by their HostId and goes through the
        /// Xsi lock and exception handler.
        /// </summary>
        private class HttpTelephonyFeature : XsiTelephonyFeature<HttpXsiDevice>
        {
            public HttpTelephonyFeature(HttpXsiDevice p) : base(p) {}

            /// <summary>
            /// A null endpoint sends a preference with no endpoint; otherwise only the endpoint's
            /// LineId is sent as the device line port.
            /// </summary>
            protected override Task InnerSetPreferredEndpoint(DialingEndpoint e)
            {
                return Device.Xsi.UpdateObjectOnException(o => o.Client.SetPreferredEndpoint(new PreferredAnswerEndpoint
                {
                    endpoint = e != null ? new PreferredEndpoint {deviceLinePort = e.LineId} : null
                }), Device.XsiExceptionHandler);
            }

            /// <summary>
            /// The dialing endpoint is not used; the transfer is addressed only by host call id and
            /// dial string.
            /// </summary>
            public override Task TransferBlind(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                return Device.Xsi.UpdateObjectOnException(o => o.Client.BlindTransfer(call.HostId, destination.DialString),
                    Device.XsiExceptionHandler);
            }

            /// <summary>
            /// The endpoint id is split on ':' and its first two parts are sent; for
            /// "RemoteOffice:x" or "xsi:x" the first part becomes empty, and for
            /// "FlexibleSeatingGuest:x" the second part becomes empty, so such a
            /// FlexibleSeatingGuest id must contain a colon.
            /// </summary>
            protected override async Task<Call> InnerInnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null)
            {
                var l = dialingEndpoint.Id.Split(':');
                if (l[0] == "RemoteOffice" || l[0] == "xsi") l[0] = "";
                if (l[0] == "FlexibleSeatingGuest") l[1] = "";
                var info = await Device.Xsi.UpdateObjectForResultOnException(o => o.Client.MakeCall(destination.DialString, l.Optional(0), l.Optional(1), origin),
                    Device.XsiExceptionHandler);
                // The new call is registered locally as an outgoing Dialing call under the call id
                // returned by the server, with the owner as caller; AddIfNotExists keeps a call
                // already registered under that id.
                return CallHub.UpdateCall(new CallUpdateInfo(info.callId, CallState.Dialing)
                {
                    Direction = CallDirection.Outgoing,
                    Called = Device.CreateContact(new ContactInfo(destination.DialString)),
                    Caller = Device.OwnerContactInt
                }, UpdateCallAction.AddIfNotExists);
            }

            /// <summary>
            /// Directed pickup; the picked-up call is registered locally as an incoming Dialing
            /// call under the returned call id.
            /// </summary>
            public override async Task<Call> PickupCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                var info = await Device.Xsi.UpdateObjectForResultOnException(o => o.Client.DirectedCallPickup(destination.DialString),
                    Device.XsiExceptionHandler);
                return CallHub.UpdateCall(new CallUpdateInfo(info.callId, CallState.Dialing)
                {
                    Direction = CallDirection.Incoming
                }, UpdateCallAction.AddIfNotExists);
            }

            /// <summary>
            /// Answering is sent as a Talk request on the call's host id.
            /// </summary>
            protected override Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint)
            {
                return Device.Xsi.UpdateObjectOnException(o => o.Client.Talk(call.HostId),
                    Device.XsiExceptionHandler);
            }

            /// <summary>
            /// On any failure the call is removed from the local hub and the exception is rethrown,
            /// so the caller still sees the error.
            /// </summary>
            public override async Task Hangup(Call call)
            {
                try
                {
                    await Device.Xsi.UpdateObjectOnException(o => o.Client.Hangup(call.HostId),
                        Device.XsiExceptionHandler);
                }
                catch
                {
                    CallHub.RemoveCallByHostId(call.HostId);
                    throw;
                }
            }

            public override Task Hold(Call call)
            {
                return Device.Xsi.UpdateObjectOnException(o => o.Client.Hold(call.HostId),
                    Device.XsiExceptionHandler);
            }

            /// <summary>
            /// The call is optional; without one, a null host id is passed with the disposition
            /// code.
            /// </summary>
            public override Task SetOutcome(string outcome, Call call = null)
            {
                return Device.Xsi.UpdateObjectOnException(o => o.Client.SetDispositionCode(outcome, call?.HostId),
                    Device.XsiExceptionHandler);
            }

            /// <summary>
            /// Unhold is sent as a Talk request; on failure the call is removed locally only when
            /// no XsiException is in the exception chain, so server-reported XSI errors leave the
            /// call in place.
            /// </summary>
            protected override async Task InnerUnhold(Call call)
            {
                try
                {
                    await Device.Xsi.UpdateObjectOnException(o => o.Client.Talk(call.HostId),
                        Device.XsiExceptionHandler);
                }
                catch (Exception ex)
                {
                    var xsi = ex.FindException<XsiException>();
                    if (xsi == null) CallHub.RemoveCallByHostId(call.HostId);
                    throw;
                }
            }

            /// <summary>
            /// Deflect is sent as the same blind transfer request that TransferBlind uses.
            /// </summary>
            public override Task Deflect(Call call, PreparedNumber destination)
            {
                return Device.Xsi.UpdateObjectOnException(o => o.Client.BlindTransfer(call.HostId, destination.DialString),
                    Device.XsiExceptionHandler);
            }

            public override Task SendDigits(Call call, string digits)
            {
                return Device.Xsi.UpdateObjectOnException(o => o.Client.TransmitDtmf(call.HostId, digits),
                    Device.XsiExceptionHandler);
            }

            /// <summary>
            /// Completes a consultative transfer between the held call and the active call, both
            /// addressed by host id.
            /// </summary>
            public override Task TransferComplete(Call heldcall, Call call)
            {
                return Device.Xsi.UpdateObjectOnException(o => o.Client.ConsultTransfer(heldcall.HostId, call.HostId),
                    Device.XsiExceptionHandler);
            }

            public override Task Conference(Call heldcall, Call call)
            {
                return Device.Xsi.UpdateObjectOnException(o => o.Client.Conference(heldcall.HostId, call.HostId),
                    Device.XsiExceptionHandler);
            }

            public override Task RecordSuspend(Call call)
            {
                return Device.Xsi.UpdateObjectOnException(o => o.Client.PauseRecording(call.HostId),
                    Device.XsiExceptionHandler);
            }

            public override Task RecordResume(Call call)
            {
                return Device.Xsi.UpdateObjectOnException(o => o.Client.ResumeRecording(call.HostId),
                    Device.XsiExceptionHandler);
            }
        }

        /// <summary>
        /// Peer feature covering the busy lamp field and paged or filtered directory lookups.
        /// </summary>
        private class HttpPeerFeature : XsiPeerFeature<HttpXsiDevice>
        {
            public HttpPeerFeature(HttpXsiDevice p) : base(p) {}

            protected override Task InnerPostBusyLampField(BusyLampField blf)
            {
                return Device.Xsi.UpdateObjectOnException(xsi => xsi.Client.PostBusyLampField(blf),
                    Device.XsiExceptionHandler);
            }

            protected override Task<BusyLampField> InnerGetBusyLampField()
            {
                return Device.Xsi.UpdateObjectForResultOnException(xsi => xsi.Client.GetBusyLampField(),
                    Device.XsiExceptionHandler);
            }

            /// <summary>
            /// Returns null when there is no connection; Enterprise and Group modes query their own
            /// directory for the given page, and any other mode throws NotSupportedException.
            /// </summary>
            protected override Task<IXsiGroup> InnerFetchPeersPage(string userId, int start, int count)
            {
                return Device.Xsi.UpdateObjectForResultOnException(async xsi =>
                {
                    if (xsi == null) return null;
                    XsiHttpClient client = xsi.Client;
                    var mode = Device.DirectoryMode;
                    IXsiGroup dir;
                    if (mode == DirectoryMode.Enterprise)
                        dir = await client.GetEnterpriseDirectories(start, count,
                            DictionaryUtils.CreateStringDictionaryAndAdd("userId", userId));
                    else if (mode == DirectoryMode.Group)
                        dir = await client.GetGroupDirectories(start, count,
                            DictionaryUtils.CreateStringDictionaryAndAdd("userId", userId));
                    else
                    {
                        throw new NotSupportedException(mode.ToString());
                    }

                    return dir;
                }, Device.XsiExceptionHandler, false);
            }

            /// <summary>
            /// Same mode selection as paging, but with a fixed page size of 50 starting at the
            /// search offset and the search parameters turned into an XSI filter.
            /// </summary>
            protected override Task<IXsiGroup> InnerSearchPeers(SearchParameters p)
            {
                return Device.Xsi.UpdateObjectForResultOnException(async xsi =>
                {
                    if (xsi == null) return null;
                    XsiHttpClient client = xsi.Client;
                    var mode = Device.DirectoryMode;
                    IXsiGroup dir;
                    if (mode == DirectoryMode.Enterprise) dir = await client.GetEnterpriseDirectories(p.Offset, 50, p.ToXsiFilter());
                    else if (mode == DirectoryMode.Group) dir = await client.GetGroupDirectories(p.Offset, 50, p.ToXsiFilter());
                    else
                    {
                        throw new NotSupportedException(mode.ToString());
                    }

                    return dir;
                }, Device.XsiExceptionHandler, false);
            }
        }

        /// <summary>
        /// The four feature objects are created once in the constructor, and GetFeature hands out
        /// these same instances.
        /// </summary>
        private readonly HttpTelephonyFeature _telephonyFeature;
        private readonly HttpPeerFeature _peerFeature;
        private readonly HttpAcdFeature _agentFeature;
        private readonly HttpCallHistoryFeature _callHistoryFeature;

        public HttpXsiDevice() : base(DeviceType.XsiHttp)
        {
            _telephonyFeature = new HttpTelephonyFeature(this);
            _peerFeature = new HttpPeerFeature(this);
            _callHistoryFeature = new HttpCallHistoryFeature(this);
            _agentFeature = new HttpAcdFeature(this);
        }
        
        /// <summary>
        /// Set by XsiExceptionHandler after a 401; once true, every later keep-alive pass throws
        /// TerminateKeepAliveException, and nothing in this class sets it back to false.
        /// </summary>
        private bool _passwordHasBeenChanged = false;
        /// <summary>
        /// The current connection, guarded by an async lock; it holds null when no connection
        /// exists or after a drop.
        /// </summary>
        private AsyncLocked<HttpXsiObject> Xsi { get; } = new AsyncLocked<HttpXsiObject>();

        protected override Task<Calls> GetCalls(string userId)
        {
            return Xsi.UpdateObjectForResultOnException(o =>
            {
                var callUserId = o.StartupInfo.FixUserId(userId);
                return o.Client.GetCalls(callUserId);
            }, XsiExceptionHandler);
        }

        /// <summary>
        /// Returns false when there is no client, and true once the call center request completes
        /// without throwing.
        /// </summary>
        protected override Task<bool> CallCenterRequest(CallCenter cc)
        {
            return Xsi.UpdateObjectForResultOnException(async o =>
            {
                if (o?.Client == null) return false;
                await o.Client.СallCenterRequest(cc);
                return true;
            }, XsiExceptionHandler, false);
        }

        /// <summary>
        /// Returns (false, null) when there is no connection; a 403 anywhere in the exception chain
        /// gives (true, null), a handled result with no subscription, while other errors are
        /// rethrown to the exception handler.
        /// </summary>
        protected override Task<Tuple<bool, Subscription>> SubscribeUser(string hostId, EventPackage ep, bool isSelf)
        {
            return Xsi.UpdateObjectForResultOnException<Tuple<bool, Subscription>>(async xsi =>
            {
                if (xsi == null) return new Tuple<bool, Subscription>(false, null);
                try
                {
                    var res = await xsi.Channel.Subscribe(xsi.StartupInfo.FixUserId(hostId), ep,
                        SubscriptionExpiresIn, isSelf);
                    return new Tuple<bool, Subscription>(true, res);
                }
                catch (Exception ex)
                {
                    if (ex.EnumerateInnerExceptions().OfType<HttpResponseException>().Any(a =>
                        a.StatusCode == HttpStatusCode.Forbidden))
                        return new Tuple<bool, Subscription>(true, null);
                    throw;
                }
            }, XsiExceptionHandler, false);
        }

        protected override Task UnsubscribeUser(XsiSubscriptionManager.SubscriptionItem item)
        {
            return Xsi.UpdateObjectOnException(xsi => xsi.Channel.Unsubscribe(item.SubscriptionId),
                XsiExceptionHandler);
        }

        /// <summary>
        /// Wraps the load configuration in HttpXsiStartupInfo; KeepAliveProc later casts
        /// InitialState to this type.
        /// </summary>
        protected override Task<object> InnerLoad(DeviceLoadInfo cfg)
        {
            return Task.FromResult((object)new HttpXsiStartupInfo(cfg));
        }

        /// <summary>
        /// Telephony, peer, call history and agent are served by this device's own feature objects;
        /// every other type is left to the base class.
        /// </summary>
        public override IFeature GetFeature(FeatureType type)
        {
            switch (type)
            {
                case FeatureType.Telephony: return _telephonyFeature;
                case FeatureType.Peer: return _peerFeature;
                case FeatureType.CallHistory: return _callHistoryFeature;
                case FeatureType.Agent: return _agentFeature;
            }

            return base.GetFeature(type);
        }

        /// <summary>
        /// Returns true only for the one recognized provider id when its refresh succeeds; true
        /// makes the keep-alive pass drop the connection so the next pass reconnects with the new
        /// token.
        /// </summary>
        private async Task<bool> RefreshToken(string atProviderId)
        {
            if (string.IsNullOrEmpty(atProviderId)) return false;

            if (atProviderId == "GalviTixProvider")
            {
                return await GalviTixProvider.TryRefreshToken();
            }
            return false;
        }

        /// <summary>
        /// One keep-alive pass, in order: stop if the password changed, connect if needed
        /// (subscribing to self on a new connection), check channel health, renew subscriptions,
        /// then refresh the token.
        /// </summary>
        protected override async Task KeepAliveProc(DeviceBase.KeepAliveState arg)
        {
            Logger.Trace();
            HttpXsiStartupInfo info = (HttpXsiStartupInfo) InitialState;

            // The normal delay is reset on every pass; the exception delay is kept separately and
            // only grows in the catch block.
            arg.NextIterationDelay = KeepAliveInterval;

            try
            {
                if (_passwordHasBeenChanged)
                    throw new TerminateKeepAliveException("Unauthorized, because the password has been changed");

                if (await CreateConnectionIfNeeded(info))
                {
                    Logger.Debug(string.Concat(this.VerboseDescription(), " Connection created, subsciribing to self..."));
                    arg.NextIterationDelayOnException = KeepAliveInterval; // Make it less than default to make sure we will not skip any of subscriptions
                    await _peerFeature.InitialSubscription(info.Username);
                    Logger.Debug(string.Concat(this.VerboseDescription(), " Connection created, subsciribing to self... Done"));
                }

                // Channel state and heartbeat are read under the channel's SyncRoot; a fault or a
                // heartbeat older than 35 s throws here, which sends the pass to the catch block
                // and drops the connection.
                await Xsi.UpdateObjectOnException(xsi =>
                {
                    if (xsi == null) return Task.CompletedTask;

                    lock (xsi.Channel.SyncRoot)
                    {
                        if (xsi.Channel.State == XsiHttpChannel.ChannelState.Faulted)
                        {
                            Logger.Debug(string.Concat(this.VerboseDescription(), " The channel is in faulted state!"));
                            throw xsi.Channel.Error;
                        }

                        // Check for heartbeat
                        if ((DateTime.Now - xsi.Channel.LastHeartBeatTime).TotalMilliseconds > HeartbeatCheckTimeout)
                            throw new Exception("Heartbeat exceeded!");
                    }
                    return Task.CompletedTask;
                }, XsiExceptionHandler, false);

                // Subscriptions are renewed only after the channel has passed the health checks
                // above.
                await UpdateSubscriptions();

                // After a successful refresh the connection is dropped with Offline rather than
                // Failed, and ForceKeepAlive starts another pass at once so it reconnects with the
                // new token.
                if (await Xsi.ReaderLockForResult(f => RefreshToken(info.AccessTokenProviderId)))
                {
                    Logger.Debug(string.Concat(this.VerboseDescription(), " Dropping connection (refresh token)..."));
                    await DropConnection(HookState.Offline);
                    Logger.Debug(string.Concat(this.VerboseDescription(), " Dropping connection (refresh token)... Done"));
                    ForceKeepAlive();
                }
            }
            catch (Exception ex)
            {
                // Every failure drops the connection with the Failed hook state before the error
                // is examined.
                Logger.Debug(string.Concat(this.VerboseDescription(), " Dropping connection..."));
                await DropConnection(HookState.Failed);
                Logger.Debug(string.Concat(this.VerboseDescription(), " Dropping connection... Done"));

                // A 401 is taken as a changed password: it is erased and keep-alive is terminated
                // instead of retried.
                var unathorized = ex.FindException<HttpResponseException>();
                if (unathorized != null && unathorized.StatusCode == HttpStatusCode.Unauthorized)
                {
                    Logger.Debug(string.Concat(this.VerboseDescription(), " The password might have changed, terminating!"));
                    ErasePassword();
                    throw new TerminateKeepAliveException("Unauthorized", unathorized);
                }

                // Backoff grows only while below the cap, so repeated failures retry more slowly,
                // up to just over 300 s.
                if (arg.NextIterationDelayOnException < KeepAliveIntervalOnExceptionMaxValue)
                {
                    arg.NextIterationDelayOnException += KeepAliveIntervalOnExceptionIncrement;
                    Logger.Debug($"{this.VerboseDescription()} Next keep alive is scheduled in {arg.NextIterationDelayOnException} ms");
                }
                // Rethrown so the caller of the keep-alive procedure sees the failure and uses the
                // exception delay.
                throw;
            }
        }

        /// <summary>
        /// Renews a subscription under the reader lock only; no exception handler runs, so errors
        /// go straight to the caller.
        /// </summary>
        protected override Task<Subscription> UpdateSubscription(XsiSubscriptionManager.SubscriptionItem item)
        {
            return Xsi.ReaderLockForResult(xsi => xsi.Channel.UpdateSubscription(item.SubscriptionId,
                item.EventPackage, SubscriptionExpiresIn, true));
        }

        /// <summary>
        /// Fetches a named service and deserializes it as the given response type on the current
        /// connection.
        /// </summary>
        protected override Task<object> FetchService(string name, Type responseType)
        {
            return Xsi.UpdateObjectForResultOnException(xsi => xsi.Client.FetchService(name, responseType),
                XsiExceptionHandler);
        }

        protected override Task UpdateService(string name, object payload)
        {
            return Xsi.UpdateObjectOnException(xsi => xsi.Client.UpdateService(name, payload),
                XsiExceptionHandler);
        }

        protected override Task AddService(string xsiName, object payload)
        {
            return Xsi.UpdateObjectOnException(xsi => xsi.Client.AddService(xsiName, payload),
                XsiExceptionHandler);
        }

        protected override Task DeleteService(string xsiName)
        {
            return Xsi.UpdateObjectOnException(xsi => xsi.Client.DeleteService(xsiName),
                XsiExceptionHandler);
        }

        /// <summary>
        /// Takes every item out of the subscription manager under its writer lock, then
        /// unsubscribes them all in parallel; WaitSilent keeps one failed unsubscribe from stopping
        /// the others. Nothing happens without a connection.
        /// </summary>
        protected override Task ClearAllSubscriptions()
        {
            return Xsi.UpdateObjectOnException(async o =>
            {
                if (o == null) return;
                var items = await SubscriptionManager.WriterLockForResult(w => Task.FromResult(w.Clear()));
                await Task.WhenAll(
                    items.Select(s => TaskUtils.WaitSilent(() => o.Channel.Unsubscribe(s.SubscriptionId))));
            }, XsiExceptionHandler, false);
        }

        /// <summary>
        /// Kills the stored connection and replaces it with null; errors from Die are only logged,
        /// so the base DropConnection always runs afterwards.
        /// </summary>
        protected override async Task DropConnection(HookState hookState)
        {
            Logger.Trace();
            await Xsi.UpdateObject(async xsi =>
            {
                try
                {
                    Logger.Debug(string.Concat(this.VerboseDescription(), " Killing the xsi object..."));
                    if (xsi != null) await xsi.Die();
                    Logger.Debug(string.Concat(this.VerboseDescription(), " Killing the xsi object... Done"));
                }
                catch (Exception ex)
                {
                    Logger.Warning(string.Concat(this.VerboseDescription(), " Killing the xsi object... Error: ", ex.Message));
                }
                return null;
            });
            await base.DropConnection(hookState);
        }

        /// <summary>
        /// Only the one recognized provider is supported, and any other id throws
        /// NotSupportedException; the token's username must equal the configured one, ignoring
        /// case, or InvalidOperationException is thrown.
        /// </summary>
        private async Task<AccessToken> GetToken(string server, string originalUser, string providerId)
        {
            if (providerId == "GalviTixProvider")
            {
                var (token, user) = await GalviTixProvider.GetTokenAndUsernameFromPreferences(server);
                if (!string.Equals(user, originalUser, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidOperationException("User mismatch!");
                return token;
            }
            throw new NotSupportedException(providerId);
        }

        /// <summary>
        /// Returns false and keeps the stored object when a non-faulted connection exists;
        /// otherwise builds a new one and returns true. The tuple's second item becomes the new
        /// stored value.
        /// </summary>
        private async Task<bool> CreateConnectionIfNeeded(HttpXsiStartupInfo info)
        {
            Logger.Trace();
            return await Xsi.UpdateObjectForResult<bool>(async oldXsi =>
            {
                if (oldXsi != null)
                {
                    lock (oldXsi.Channel.SyncRoot)
                    {
                        if (oldXsi.Channel.State != XsiHttpChannel.ChannelState.Faulted)
                        {
                            return new Tuple<bool, HttpXsiObject>(false, oldXsi);
                        }
                    }
                }

                // A previous object being present means its channel was faulted, so this counts as
                // a reconnection.
                var reconnection = oldXsi != null;
                if (reconnection)
                    Analyst.Current.TrackEvent("Device.Reconnected");

                Logger.Debug(string.Concat("Trying to create connection to ", info.Server, " for username: ", info.Username));

                // The subscription manager is replaced with an empty one, so subscription ids from
                // the old channel are forgotten before the new channel exists.
                await SubscriptionManager.UpdateObject(old => Task.FromResult(new XsiSubscriptionManager()));

                // The configured token is used unless a provider id is set, in which case a token
                // is fetched from that provider.
                AccessToken token = info.AccessToken;
                if (!string.IsNullOrEmpty(info.AccessTokenProviderId))
                    token = await GetToken(info.Server, info.Username, info.AccessTokenProviderId);

                // InitializeWith runs GetUserProfile on the new client and returns the profile as
                // Item1 and the client as Item2.
                var httpClient = await XsiHttpClient.InitializeWith(client => client.GetUserProfile(), info.Username,
                    info.Password, token?.Value, info.Server, Branding.Xsi.XsiEventsUrl.Value, Branding.Xsi.UserAgent, 2,
                    GetApplicationId(true), GetApplicationId(false), info.Path);

                var xsiClientProfileTuple = httpClient;
                var xsiClient = xsiClientProfileTuple.Item2;
                // Raw request and response data from the client is passed to the data logger.
                xsiClient.Request += OnRequest;
                xsiClient.Response += OnResponse;

                var profile = xsiClientProfileTuple.Item1;
                Logger.Debug($"Profile found: {profile}");

                UpdateOwnerContactFromProfile(profile, info);

                // The three call center requests run in parallel and WaitSilent lets each fail
                // alone; the agent feature is initialized only if the callcenter fetch succeeded,
                // with null for unavailable codes or supervisors whose fetch failed.
                if (UcEnvironment.IsCallCenterEnabled)
                {
                    var ccTask = xsiClient.FetchServiceAs<CallCenter>("callcenter");
                    var agentUnavailableCodesTask = profile.IsEnterprise
                        ? xsiClient.GetEnterpriseUnavailableCodes(profile.details.groupId,
                            profile.details.serviceProvider.Value)
                        : xsiClient.GetServiceProviderUnavailableCodes(profile.details.groupId, profile.details.serviceProvider.Value);
                    var supervisorsTask = xsiClient.GetSupervisors();
                    await Task.WhenAll(TaskUtils.WaitSilent(() => ccTask), TaskUtils.WaitSilent(() => agentUnavailableCodesTask), TaskUtils.WaitSilent(() => supervisorsTask));
                    if (ccTask.Exception == null)
                    {
                        var cc = ccTask.Result;
                        ACDAgentUnavailableCodes c = null;
                        if (!agentUnavailableCodesTask.IsFaulted)
                            c = agentUnavailableCodesTask.Result;
                        Supervisors s = null;
                        if (!supervisorsTask.IsFaulted)
                            s = supervisorsTask.Result;
                        _agentFeature.Initialize(cc, info, c, s);
                    }
                    else
                    {
                        Logger.Warning(string.Concat("Call center feature is missing: ",
                            ccTask.Exception.InnerException?.Message ?? ccTask.Exception.ToString()));
                    }
                }

                var channel = xsiClient.CreateChannel();
                // Subscription events from the channel are queued through EnqueueSubscription;
                // StateChanged is attached only after Initialize has completed.
                channel.OnSubscription = (subscr) => EnqueueSubscription(subscr);
                await channel.Initialize(TimeSpan.FromMilliseconds(KeepAliveInterval));
                channel.StateChanged += ChannelOnStateChanged;

                HttpXsiObject xsi = new HttpXsiObject(xsiClient, channel, info) {Profile = profile};
                // The device is reported ready and on-hook before the new object is stored.
                ReadyState(true, HookState.OnHook);

                // The faulted old object is disposed only after the new connection has been fully
                // built.
                oldXsi?.Dispose();

                return new Tuple<bool, HttpXsiObject>(true, xsi);
            }, null);
        }

        /// <summary>
        /// When the channel reports Faulted, the drop and a forced keep-alive run on the thread
        /// pool, so the event handler does not wait for them.
        /// </summary>
        private void ChannelOnStateChanged(object sender, EventArgs e)
        {
            if (sender.Cast<XsiHttpChannel>().State == XsiHttpChannel.ChannelState.Faulted)
            {
                Task.Run(async () =>
                {
                    await DropConnection(_telephonyFeature.HookState);
                    ForceKeepAlive();
                });
            }
        }
        
        /// <summary>
        /// Used by every wrapped request. On a 401 it sets the password-changed flag, erases the
        /// password, kills the old connection and forces a keep-alive pass, which then terminates;
        /// returning null clears the stored object. Any other error keeps the old object.
        /// </summary>
        private async Task<HttpXsiObject> XsiExceptionHandler(HttpXsiObject old, Exception arg)
        {
            // A non-null result is substritute for old value!
            var unathorized = arg.FindException<HttpResponseException>();
            if (unathorized != null && unathorized.StatusCode == HttpStatusCode.Unauthorized)
            {
                _passwordHasBeenChanged = true;
                ErasePassword();
                if (old != null)
                    await old.Die();
                ForceKeepAlive();
                return null;
            }
            return old;
        }

        /// <summary>
        /// Logs each raw response under the device type name.
        /// </summary>
        private void OnResponse(object sender, HttpDataEventArgs e)
        {
            DataLogger.Log(DeviceType.ToString(), DataDirection.Received, e.Data);
        }

        /// <summary>
        /// Logs each raw request under the device type name.
        /// </summary>
        private void OnRequest(object sender, HttpDataEventArgs e)
        {
            DataLogger.Log(DeviceType.ToString(), DataDirection.Sent, e.Data);
        }

        /// <summary>
        /// Besides the base class, only the peer feature is disposed here.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _peerFeature?.Dispose();
        }
    }
}
