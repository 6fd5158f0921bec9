using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Device.VeldeDor.Client;
using Device.VeldeDor.Client.Extensions;
using Device.VeldeDor.Client.RestDTO;
using Device.VeldeDor.Client.WsDTO;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;

namespace Device.VeldeDor
{
    // The hosted PBX's call control: sign-in and directory over the REST JSON API, calls over the call control websocket
    // (click to dial from the user's own phone, answer, hang up, transfer, join) whose call_info events move the calls on.
    [DeviceDescription("VeldeDor", DeviceType = DeviceType.VeldeDor)]
    public class VeldeDorDevice : DeviceBase
    {
        private class StartupInfo
        {
            public string Server { get; set; }
            public string Login { get; set; }
            public string Password { get; set; }
            public string Proxy { get; set; }
        }

        private class Connection : IDisposable
        {
            public VeldeDorRestClient Rest { get; set; }
            public VeldeDorWsClient Ws { get; set; }
            public string IAccount { get; set; }
            public string AccountId { get; set; }

            public void Dispose()
            {
                Ws?.Dispose();
                Rest?.Dispose();
            }
        }

        private class VeldeDorTelephonyFeature : TelephonyFeature<VeldeDorDevice>
        {
            public VeldeDorTelephonyFeature(VeldeDorDevice device) : base(device)
            {
            }

            public override Call CreateCall(CallUpdateInfo info) => new VeldeDorCall(this, info);

            private static CallDto Ref(Call call) => new CallDto { CallId = call.HostId, Tag = ((VeldeDorCall)call).Tags.Values.LastOrDefault()?.Tag };

            private static string TransportId(Call call) => ((VeldeDorCall)call).Tags.Values.LastOrDefault()?.TransportId;

            private Task<JObject> Request(BaseWsRequestDto request, string method) =>
                Device.Conn.ReaderLockForResult(c => c.Ws.Request(request, method), true);

            internal void OnCallInfo(CallInfoDto info)
            {
                var incoming = info.Type == "incoming";
                if (info.State == "disconnected")
                {
                    CallHub.RemoveCallByHostId(info.Call.CallId, true);
                    return;
                }
                var state = info.State == "connected" ? CallState.Connected : info.State == "held" ? CallState.Held
                    : info.State == "ringing" ? (incoming ? CallState.Ringing : CallState.Ringback) : CallState.Dialing;
                var other = incoming ? info.Caller : info.Callee;
                var remote = Device.CreateContact(new ContactInfo(other?.Id, other?.DisplayId, other?.AccountId));
                CallHub.UpdateCall(new CallUpdateInfo(info.Call.CallId, state)
                {
                    Direction = incoming ? CallDirection.Incoming : CallDirection.Outgoing,
                    Caller = incoming ? remote : Device.OwnerContactExt,
                    Called = incoming ? Device.OwnerContactExt : remote,
                    IsCallerOwner = !incoming,
                    IsCalledOwner = incoming,
                    Data = new VeldeDorCall.StateObject { Type = info.Type, Tag = info.Call.Tag, TransportId = info.TransportId, OriginalId = info.TrackingId }
                });
            }

            // Click to dial: the platform rings the user's own phone (picked up automatically), then calls the destination.
            protected override async Task<Call> InnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null)
            {
                var account = await Device.Conn.ReaderLockForResult(c => Task.FromResult(c.AccountId), true);
                var result = await Request(new OriginateAdvancedCallWsRequestDto
                {
                    Params = new OriginateAdvancedCallWsRequestDto.ParamsDto { CallerId = account, CalleeId = destination.DialString, BillId = account }
                }, "originate_advanced_call");
                var call = result.ToObject<RootCallDto>().Call;
                return CallHub.UpdateCall(new CallUpdateInfo(call.CallId, CallState.Dialing)
                {
                    Direction = CallDirection.Outgoing,
                    Caller = Device.OwnerContactExt,
                    Called = Device.CreateContact(new ContactInfo(destination.DialString)),
                    IsCallerOwner = true,
                    Data = new VeldeDorCall.StateObject { Type = "outgoing", Tag = call.Tag, ClickToDial = true }
                });
            }

            protected override Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint) =>
                Request(new AnswerWsRequestDto { Params = new AnswerWsRequestDto.ParamsDto { Call = Ref(call), TransportId = TransportId(call) } }, "answer_call");

            public override Task Hangup(Call call) =>
                Request(new HangupWsRequestDto { Params = new HangupWsRequestDto.ParamsDto { Call = Ref(call), TransportId = TransportId(call) } }, "hangup_call");

            public override async Task TransferBlind(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint) =>
                await Request(new TransferCallWsRequestDto
                {
                    Params = new TransferCallWsRequestDto.ParamsDto { Call = Ref(call), TransportId = TransportId(call), Cld = destination.DialString }
                }, "transfer_call");

            public override async Task TransferComplete(Call heldcall, Call call) =>
                await Request(new JoinCallsWsRequestDto
                {
                    Params = new JoinCallsWsRequestDto.ParamsDto { Call = Ref(heldcall), ToCall = Ref(call), TransportId = TransportId(heldcall) }
                }, "join_calls");

            public override Task Conference(Call heldcall, Call call) => TransferComplete(heldcall, call);

            public override Task<Call> FeatureCall(PreparedNumber destination, DialingEndpoint dialingEndpoint) => throw new NotSupportedException();

            public override Task<Call> PickupCall(PreparedNumber destination, DialingEndpoint dialingEndpoint) => throw new NotSupportedException();

            public override Task Hold(Call call) => throw new NotSupportedException();

            protected override Task InnerUnhold(Call call) => throw new NotSupportedException();

            public override Task Deflect(Call call, PreparedNumber destination) => throw new NotSupportedException();
        }

        private class VeldeDorPeerFeature : PeerFeature<VeldeDorDevice>
        {
            public VeldeDorPeerFeature(VeldeDorDevice device) : base(device)
            {
            }

            public override Task<Peer[]> FetchPeers() =>
                Device.Conn.ReaderLockForResult(async c =>
                {
                    var list = await c.Rest.Call<GetPeersContactListDto>("Account", "get_peers_contact_list",
                        new GetPeersContactListRequestDto { IAccount = c.IAccount, OnlyWithExtensions = 1, Limit = 1000 });
                    return list.PeersContactsList.Select(p => p.ToPeer(Device, Device.Proxy)).ToArray();
                }, true);

            public override async Task<Peer> FetchPeerById(string id) => (await FetchPeers()).FirstOrDefault(p => p.Id == id);

            protected override Task<MonitorResult> InnerMonitorPeer(Peer peer) => Task.FromResult(MonitorResult.Invalid);

            protected override Task InnerUnmonitorPeer(Peer peer) => Task.CompletedTask;
        }

        private class VeldeDorCallHistoryFeature : CallHistoryFeature<VeldeDorDevice>
        {
            public VeldeDorCallHistoryFeature(VeldeDorDevice device) : base(device)
            {
            }

            // The account's calls (answered and missed) of the last 30 days.
            public override Task<CallHistoryItem[]> FetchCallHistory() =>
                Device.Conn.ReaderLockForResult(async c =>
                {
                    var xdrs = await c.Rest.Call<GetXdrListResponseDto>("Account", "get_xdr_list", new GetXdrListRequestDto
                    {
                        FromDate = DateTime.UtcNow.AddDays(-30), ToDate = DateTime.UtcNow, Limit = 100, ShowUnsuccessful = 1
                    });
                    return xdrs.XdrList.Select(x => new CallHistoryItem(this, x.IXdr.ToString())
                    {
                        StartTimeUtc = x.ConnectTime.UtcDateTime,
                        Duration = x.DisconnectTime - x.ConnectTime,
                        IsAnswered = x.Failed == 0,
                        Direction = x.Cli == c.AccountId ? CallDirection.Outgoing : CallDirection.Incoming,
                        CallerContact = Device.CreateContact(new ContactInfo(x.Cli)),
                        CalledContact = Device.CreateContact(new ContactInfo(x.Cld))
                    }).ToArray();
                }, true);
        }

        private readonly VeldeDorTelephonyFeature _telephonyFeature;
        private readonly VeldeDorPeerFeature _peerFeature;
        private readonly VeldeDorCallHistoryFeature _callHistoryFeature;

        public VeldeDorDevice() : base(DeviceType.VeldeDor)
        {
            _telephonyFeature = new VeldeDorTelephonyFeature(this);
            _peerFeature = new VeldeDorPeerFeature(this);
            _callHistoryFeature = new VeldeDorCallHistoryFeature(this);
        }

        private AsyncLocked<Connection> Conn { get; } = new AsyncLocked<Connection>();

        internal string Proxy => InitialState.Cast<StartupInfo>().Proxy;

        public override IFeature GetFeature(FeatureType type) => type switch
        {
            FeatureType.Telephony => _telephonyFeature,
            FeatureType.Peer => _peerFeature,
            FeatureType.CallHistory => _callHistoryFeature,
            _ => null
        };

        protected override Task<object> InnerLoad(DeviceLoadInfo cfg)
        {
            var server = cfg.Host.Contains("://") ? cfg.Host : "https://" + cfg.Host;
            return Task.FromResult<object>(new StartupInfo { Server = server, Login = cfg.Username, Password = cfg.Password, Proxy = cfg.Domain ?? new Uri(server).Host });
        }

        protected override async Task KeepAliveProc(KeepAliveState arg)
        {
            arg.NextIterationDelay = 5000;
            try
            {
                await Conn.UpdateObject(async c =>
                {
                    if (c != null)
                        return c.Ws.IsConnected ? c : throw new InvalidOperationException("The call control connection was closed.");
                    var info = InitialState.Cast<StartupInfo>();
                    c = new Connection { Rest = new VeldeDorRestClient(info.Server) };
                    try
                    {
                        await c.Rest.Login(info.Login, info.Password);
                        var account = await c.Rest.Call<AccountInfoResponseDto>("Account", "get_account_info", new object());
                        var (name, number, id) = account.GetNameAndNumberAndId();
                        c.IAccount = account.Info.IAccount;
                        c.AccountId = id;
                        OwnerContactExt = CreateContact(new ContactInfo(number, name));
                        c.Ws = new VeldeDorWsClient(new UriBuilder(info.Server) { Scheme = info.Server.StartsWith("http:") ? "ws" : "wss", Path = "/ws" }.Uri.ToString(), c.Rest.SessionId,
                            s => DataLogger.Log(DeviceType.ToString(), DataDirection.Received, s))
                        {
                            EventHandler = e =>
                            {
                                if (e.Event == "call_info")
                                    _telephonyFeature.OnCallInfo(JObject.FromObject(e.Attachment).ToObject<RootCallInfoDto>().CallInfo);
                            }
                        };
                        await c.Ws.Connect();
                        await c.Ws.Request(new ParamsWsRequestDto { Params = new ParamsWsRequestDto.ParamsDto { IAccount = c.IAccount, Event = "call_info" } }, "subscribe");
                        var calls = await c.Ws.Request(new ParamsWsRequestDto { Params = new ParamsWsRequestDto.ParamsDto { IAccount = c.IAccount } }, "get_calls_list");
                        foreach (var call in calls.ToObject<RootCallListDto>().CallsList ?? new CallInfoDto[0])
                            _telephonyFeature.OnCallInfo(call);
                    }
                    catch
                    {
                        c.Dispose();
                        throw;
                    }
                    ReadyState(true, HookState.OnHook);
                    return c;
                });
            }
            catch
            {
                await DropConnection();
                throw;
            }
        }

        private Task DropConnection() => Conn.UpdateObject(c =>
        {
            c?.Dispose();
            IsReady = false;
            return Task.FromResult<Connection>(null);
        });

        protected override Task InnerUnload(bool reset) => DropConnection();
    }
}
