using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Device.VelnoRel.Client;
using Device.VelnoRel.Client.DTO.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;

namespace Device.VelnoRel
{
    // The web portal device of the VelnoRel profile (VelnoRelProvider's DeviceType.VelnoRel profile): call control
    // through ns-api, call events over the platform's socket.io channel, call history from cdr2.
    [DeviceDescription("VelnoRel", DeviceType = DeviceType.VelnoRel)]
    public class VelnoRelDevice : DeviceBase
    {
        private readonly VelnoRelTelephonyFeature _telephonyFeature;
        private readonly VelnoRelCallHistoryFeature _callHistoryFeature;

        private AsyncLocked<ConnectionObject> Connection { get; } = new AsyncLocked<ConnectionObject>();

        public VelnoRelDevice() : base(DeviceType.VelnoRel)
        {
            _telephonyFeature = new VelnoRelTelephonyFeature(this);
            _callHistoryFeature = new VelnoRelCallHistoryFeature(this);
        }

        public override IFeature GetFeature(FeatureType type)
        {
            switch (type)
            {
                case FeatureType.Telephony:
                    return _telephonyFeature;
                case FeatureType.CallHistory:
                    return _callHistoryFeature;
                default:
                    return null;
            }
        }

        protected override Task<object> InnerLoad(DeviceLoadInfo cfg)
        {
            return Task.FromResult<object>(cfg);
        }

        protected override Task InnerUnload(bool reset)
        {
            return DropConnection();
        }

        // Connects on the first run and again after a lost event channel; a failure drops the connection and is rethrown.
        protected override async Task KeepAliveProc(KeepAliveState arg)
        {
            try
            {
                await Connection.ReaderLock(o =>
                {
                    if (o != null && !o.SocketClient.IsConnected)
                        throw new Exception("Event channel disconnected");
                    return Task.CompletedTask;
                });
                await Connection.UpdateObject(async old => old ?? await Connect(InitialState.Cast<DeviceLoadInfo>()));
            }
            catch
            {
                await DropConnection(HookState.Failed);
                throw;
            }
        }

        private async Task<ConnectionObject> Connect(DeviceLoadInfo cfg)
        {
            var provider = await VelnoRelUriProvider.CreateFromBranding(cfg.Host);
            provider.MoveNext(loop: false);
            // The profile's token from the provider's login when it is still valid, otherwise a login of our own.
            var rest = cfg.AccessToken != null && !cfg.AccessToken.IsExpired
                ? new RestClient(new RestClient.ClientStartupInfo
                {
                    AccessToken = cfg.AccessToken.Value,
                    RefreshToken = cfg.AccessToken.RefreshToken,
                    ExpiresInSeconds = cfg.AccessToken.ExpiresInSeconds,
                    Domain = cfg.Domain,
                    ApiVersion = cfg.PlatformVersion
                }, provider)
                : await RestClient.Authenticate(cfg.Username, cfg.Password, VelnoRelProvider.ClientId, VelnoRelProvider.ClientSecret, provider,
                    () => Platform.Current.ShowInputDialog("Two Factor Authentication", "Please enter the code from your Authenticator application"));
            var socket = new SocketClient(provider.BaseUri, (e, d) => DataLogger.Log(DeviceType.ToString(), DataDirection.Received, e + ": " + d));
            try
            {
                var subscriber = (await rest.GetSubscriber(cfg.Username)).First();
                UpdateOwner(subscriber);
                var connection = new ConnectionObject { RestClient = rest, SocketClient = socket, User = subscriber.User, Domain = subscriber.Domain };
                socket.Call += (s, call) => _telephonyFeature.ProcessCall(connection, call);
                await socket.Connect(subscriber.User, subscriber.Domain, rest.StartupInfo.AccessToken);
                ReadyState(true, HookState.OnHook);
                return connection;
            }
            catch
            {
                socket.Dispose();
                rest.Dispose();
                throw;
            }
        }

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
                _telephonyFeature.CallHub.ClearCalls();
                ReadyState(false, hookState);
            }
        }

        private void UpdateOwner(SubscriberDto subscriber)
        {
            var name = $"{subscriber.FirstName} {subscriber.LastName}".Trim();
            var callerId = subscriber.CallidNmbr.ToSafeString().StripPrefix("+", StringComparison.OrdinalIgnoreCase);
            OwnerContactInt = CreateContact(new ContactInfo(subscriber.User, name)
            {
                FirstName = subscriber.FirstName,
                LastName = subscriber.LastName,
                InternalInfo = new ContactInfo.InternalContactInfo { Email = subscriber.Email, Department = subscriber.Group, Ddi = callerId }
            });
            OwnerContactExt = CreateContact(new ContactInfo(callerId.IsNullOrEmpty() ? subscriber.User : "+" + callerId, name)
            {
                FirstName = subscriber.FirstName,
                LastName = subscriber.LastName,
                ExternalInfo = new ContactInfo.ExternalContactInfo()
            });
        }

        private class ConnectionObject : IDisposable
        {
            public RestClient RestClient { get; set; }
            public SocketClient SocketClient { get; set; }
            public string User { get; set; }
            public string Domain { get; set; }

            public void Dispose()
            {
                SocketClient?.Dispose();
                RestClient?.Dispose();
            }
        }

        private class VelnoRelTelephonyFeature : TelephonyFeature<VelnoRelDevice>
        {
            public VelnoRelTelephonyFeature(VelnoRelDevice device) : base(device)
            {
            }

            public override Call CreateCall(CallUpdateInfo info)
            {
                return new VelnoRelCall(this, info);
            }

            private Task Send(Call call, Func<ConnectionObject, VelnoRelCall.StateObject, Task> action)
            {
                return Device.Connection.ReaderLock(o => action(o, ((VelnoRelCall)call).CurrentState), true);
            }

            protected override Task<Call> InnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null)
            {
                return Device.Connection.ReaderLockForResult(async o =>
                {
                    // The call id is ours; the platform's events for the call carry it as orig_callid.
                    var callId = Guid.NewGuid().ToString("N");
                    var origination = dialingEndpoint == null || dialingEndpoint.IsVirtual ? null : dialingEndpoint.Id;
                    await o.RestClient.MakeCall(o.User, origination, o.Domain, callId, destination.DialString);
                    return CallHub.UpdateCall(new CallUpdateInfo(callId, CallState.Dialing)
                    {
                        Direction = CallDirection.Outgoing,
                        IsCallerOwner = true,
                        Caller = Device.OwnerContactInt,
                        Called = Device.CreateContact(new ContactInfo(destination.DialString)),
                        Data = new VelnoRelCall.StateObject(new CallDto { OrigCallid = callId }) { CallId = callId, UserId = o.User, Domain = o.Domain }
                    });
                }, true);
            }

            public override Task<Call> FeatureCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                return InnerMakeCallAsync(destination, dialingEndpoint);
            }

            public override Task<Call> PickupCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                throw new NotSupportedException();
            }

            protected override Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint)
            {
                return Send(call, (o, s) => o.RestClient.Answer(s.CallId, s.UserId, s.Domain));
            }

            public override Task Hangup(Call call)
            {
                return Send(call, (o, s) => o.RestClient.Hangup(s.CallId, s.UserId, s.Domain));
            }

            public override Task Hold(Call call)
            {
                return Send(call, (o, s) => o.RestClient.Hold(s.CallId, s.UserId, s.Domain, call.Direction == CallDirection.Outgoing));
            }

            protected override Task InnerUnhold(Call call)
            {
                return Send(call, (o, s) => o.RestClient.Unhold(s.CallId, s.UserId, s.Domain));
            }

            public override Task Deflect(Call call, PreparedNumber destination)
            {
                throw new NotSupportedException();
            }

            public override Task TransferBlind(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                return Send(call, (o, s) => o.RestClient.TransferBlind(s.CallId, s.UserId, s.Domain, destination.DialString));
            }

            public override Task TransferComplete(Call heldcall, Call call)
            {
                var consult = ((VelnoRelCall)call).CurrentState;
                return Send(heldcall, (o, s) => o.RestClient.TransferComplete(s.CallId, s.HostName, consult.SessionId, s.UserId, s.Domain));
            }

            public override Task Conference(Call heldcall, Call call)
            {
                throw new NotSupportedException();
            }

            // One pushed call: the user's own leg (orig side for calls the user places, term side otherwise) becomes the call.
            internal void ProcessCall(ConnectionObject o, CallDto dto)
            {
                var outgoing = dto.OrigSub == o.User && (dto.OrigDomain.IsNullOrEmpty() || dto.OrigDomain == o.Domain);
                if (!outgoing && dto.TermSub != o.User)
                    return;
                var callId = outgoing ? dto.OrigCallid : dto.TermCallid;
                if (dto.Remove == "yes")
                {
                    CallHub.RemoveCallByHostId(callId, true);
                    return;
                }
                var held = (outgoing ? dto.OrigCallInfo : dto.TermCallInfo) == "held";
                var answered = !dto.TimeAnswer.IsNullOrEmpty() && !dto.TimeAnswer.StartsWith("0000");
                var state = held ? CallState.Held : answered ? CallState.Connected : outgoing ? CallState.Ringback : CallState.Ringing;
                var remote = Device.CreateContact(outgoing
                    ? new ContactInfo(dto.TermUser ?? dto.OrigToUser)
                    : new ContactInfo(dto.OrigFromUser, dto.OrigFromName));
                CallHub.UpdateCall(new CallUpdateInfo(callId, state)
                {
                    Direction = outgoing ? CallDirection.Outgoing : CallDirection.Incoming,
                    Caller = outgoing ? Device.OwnerContactInt : remote,
                    Called = outgoing ? remote : Device.OwnerContactInt,
                    IsCallerOwner = outgoing,
                    IsCalledOwner = !outgoing,
                    Data = new VelnoRelCall.StateObject(dto)
                    {
                        SessionId = dto.SessionId,
                        UserId = o.User,
                        Domain = o.Domain,
                        CallId = callId,
                        OtherCallId = outgoing ? dto.TermCallid : dto.OrigCallid,
                        HostName = dto.Hostname
                    }
                });
            }
        }

        private class VelnoRelCallHistoryFeature : CallHistoryFeature<VelnoRelDevice>
        {
            public VelnoRelCallHistoryFeature(VelnoRelDevice device) : base(device)
            {
            }

            // The last 30 days of cdr2 records (type 1: incoming, otherwise outgoing).
            public override Task<CallHistoryItem[]> FetchCallHistory()
            {
                return Device.Connection.ReaderLockForResult(async o =>
                {
                    var cdrs = await o.RestClient.GetCdr2(o.User, o.Domain, DateTime.UtcNow.AddDays(-30), DateTime.UtcNow.AddDays(1), 100);
                    return cdrs.Select(c =>
                    {
                        var incoming = c.Type == 1;
                        var other = Device.CreateContact(new ContactInfo(c.Number, c.Name?.ToString()));
                        return new CallHistoryItem(this, c.CdrId)
                        {
                            StartTimeUtc = DateTimeOffset.FromUnixTimeSeconds(c.TimeStart).UtcDateTime,
                            Duration = TimeSpan.FromSeconds(c.Duration),
                            Direction = incoming ? CallDirection.Incoming : CallDirection.Outgoing,
                            IsAnswered = (c.TimeAnswer ?? 0) > 0,
                            CallerContact = incoming ? other : Device.OwnerContactInt,
                            CalledContact = incoming ? Device.OwnerContactInt : other
                        };
                    }).ToArray();
                }, true);
            }
        }
    }
}
