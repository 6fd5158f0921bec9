/*
 * Connects a telephony device to a UC server through a UcClient: the keep-alive loop opens the
 * connection when needed, pings it, and drops it on any failure. Opening the connection logs in,
 * optionally requests a license resource, and registers monitors for the own device and its calls.
 * Server packets are routed by monitor id to refresh device data, update calls, or update peers.
 * Three nested features (telephony, peers, call history) send commands through the shared client.
 * Connecting and disconnecting hold the writer side of _ucLock, while each command method holds
 * the reader side, so commands never overlap a swap of the client. InnerLoad must run before the
 * first keep-alive because connection setup reads Config.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Device.UcServer.Client;
using Device.UcServer.Client.EventArgs;
using Nito.AsyncEx;
using IXRIRIX.Common;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;

namespace Device.UcServer
{
    [DeviceDescription("UcServer", DeviceType = DeviceType.UcServer)]
    public class UcServerDevice : DeviceBase, IDisposable
    {
        /// <summary>
        /// Only "1" or "true" in any letter case count as true; "0", "yes" or an empty string give
        /// false, and a null argument throws on the Equals call.
        /// </summary>
        public static bool IsTrue(string v) => v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase);
        
        /// <summary>
        /// The live client, or null while disconnected; it is assigned only under the writer lock,
        /// and each reader copies it to a local after taking the reader lock.
        /// </summary>
        private Client.UcClient _uc;

        /// <summary>
        /// Snapshots filled during connection setup; _deviceData is also replaced by device monitor
        /// events, and its Id is the target of every command sent.
        /// </summary>
        private DbPacket _userData;
        private DbPacket _deviceData;
        private DbPacket _equipmentData;

        /// <summary>
        /// Set by InnerLoad; connection setup reads host, port, credentials, extension and custom
        /// data from it.
        /// </summary>
        public DeviceLoadInfo Config { get; private set; }

        /// <summary>
        /// Writer side guards replacing or clearing _uc; reader side lets many commands run at once
        /// but never while the client is being swapped.
        /// </summary>
        private readonly AsyncReaderWriterLock _ucLock = new AsyncReaderWriterLock();
        
        private readonly UcTelephonyFeature _telephonyFeature;
        private readonly UcCallHistoryFeature _callHistoryFeature;
        private readonly UcPeerFeature _peerFeature;

        public UcServerDevice() : base(DeviceType.UcServer)
        {
            _telephonyFeature = new UcTelephonyFeature(this);
            _callHistoryFeature = new UcCallHistoryFeature(this);
            _peerFeature = new UcPeerFeature(this);
        }
        
        /// <summary>
        /// Returns the instances built in the constructor, so the same object is handed out on
        /// every call; feature types other than these three get null.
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
        /// Case-insensitive lookup of server direction codes, so "n" and "N" both mean Internal;
        /// callers supply the fallback for codes not listed here.
        /// </summary>
        private static readonly Dictionary<string, CallDirection> UcToDirectionMap = new(StringComparer.OrdinalIgnoreCase)
        {
            { "N", CallDirection.Internal },
            { "I", CallDirection.Incoming },
            { "O", CallDirection.Outgoing },
        };

        /// <summary>
        /// Server hook-state codes to HookState; the keep-alive and peer events pass
        /// HookState.Unknown as the fallback for unlisted codes.
        /// </summary>
        private static readonly Dictionary<string, HookState> UcToHookStateMap = new(StringComparer.OrdinalIgnoreCase)
        {
            {"FAILED", HookState.Failed},
            {"HELD", HookState.Held},
            {"NOCALLS", HookState.NoCalls},
            {"NOLICENSE", HookState.NoLicense},
            {"NOMONITOR", HookState.NoMonitor},
            {"OFFHOOK", HookState.OffHook},
            {"OFFLINE", HookState.Offline},
            {"ONHOOK", HookState.OnHook},
            {"RINGING", HookState.Ringing}
        };    

        /// <summary>
        /// Server call-state codes to CallState; INITIALIZING is folded into Dialing, so no
        /// separate initializing state reaches the call hub.
        /// </summary>
        private static readonly Dictionary<string, CallState> UcToCallStateMap = new(StringComparer.OrdinalIgnoreCase)
        {
            {"BUSY", CallState.Busy},
            {"CONFERENCED", CallState.Conferenced},
            {"CONNECTED", CallState.Connected},
            {"DIALBACK", CallState.Dialback},
            {"DIALING", CallState.Dialing},
            {"DIALTONE", CallState.Dialtone},
            {"DISCONNECTED", CallState.Disconnected},
            {"HELD", CallState.Held},
            {"HELDXFER", CallState.HeldXfer},
            {"INITIALIZING", CallState.Dialing},
            {"NETWORK", CallState.Network},
            {"PARK", CallState.Park},
            {"RINGBACK", CallState.Ringback},
            {"RINGING", CallState.Ringing},
            {"TRANSFERING", CallState.Transfering},
            {"UPDATE", CallState.Update}
        };        
        
        protected override async Task KeepAliveProc(KeepAliveState arg)
        {
            object initialState = InitialState;
            
            // Both delays are 15 s, i.e. 15 × 1000 = 15000 ms, so a failed iteration is retried no
            // sooner than a healthy one.
            arg.NextIterationDelay = arg.NextIterationDelayOnException = (int) TimeSpan.FromSeconds(15).TotalMilliseconds;

            try
            {
                bool online = await CreateConnectionIfNeeded(initialState, arg.CancellationToken);
                // True only when this iteration opened a new connection, so ReadyState is raised
                // once per connect and not every 15 seconds.
                if (online)
                    ReadyState(true, _deviceData.Value["State"].GetValueOrDefault(UcToHookStateMap, HookState.Unknown));
                // A ping failure lands in the catch below, so a dead link is torn down and rebuilt
                // on a later iteration.
                await Ping();
            }
            catch (Exception)
            {
                // Clears the client and reports Failed before rethrowing, so the next iteration
                // starts from a null client and reconnects.
                await DropConnection(HookState.Failed);
                throw;
            }
        }

        /// <summary>
        /// Sends a "Ping" command on the device id; when no client exists it returns without
        /// sending and without error.
        /// </summary>
        protected async Task Ping()
        {
            using (await _ucLock.ReaderLockAsync())
            {
                var uc = _uc;
                if (uc == null)
                    return;

                var rsp = await uc.SendCommand(_deviceData.Id, "Ping", "", "", null, "", null, "", null, "", null);
            }
        }
        
        /// <summary>
        /// Under the writer lock, disconnects and clears _uc even if Disconnect throws; the outer
        /// finally reports not-ready with the given hook state in every case, including when there
        /// was no client, while any Disconnect exception still propagates afterwards.
        /// </summary>
        private async Task DropConnection(HookState hookState)
        {
            try
            {
                using (await _ucLock.WriterLockAsync())
                {
                    var uc = _uc;
                    if (uc == null)
                        return;
                    
                    try
                    {
                        await uc.Disconnect();
                    }
                    finally
                    {
                        _uc = null;
                    }
                }
            }
            finally
            {
                ReadyState(false, hookState);
            }
        }
        
        /// <summary>
        /// Returns false when the current client's TCP link is still up; otherwise builds a new
        /// client and returns true. The steps run in a fixed order: connect, login, optional
        /// license, own user, device monitor, equipment, owner contacts, call monitor. _uc is
        /// assigned only after all of them succeed, so readers never see a half-initialized client;
        /// on any failure the new client is disconnected, _uc stays null and the exception
        /// propagates.
        /// </summary>
        private async Task<bool> CreateConnectionIfNeeded(object info, CancellationToken ct)
        {
            using (await _ucLock.WriterLockAsync())
            {
                if (_uc != null && _uc.TcpClient.Connected) // nothing to do, we're already connected
                    return false;

                // A client whose TCP link has dropped is disposed here before its replacement is
                // built.
                _uc?.Dispose();
                _uc = null;

                // release old objects

                Client.UcClient uc = null;
                try
                {
                    uc = new Client.UcClient();
                    // Handlers are attached before Connect so the login traffic is logged and
                    // packets arriving during setup are routed.
                    uc.Sent += UcOnSent;
                    uc.Received += UcOnReceived;
                    uc.Packet += UcOnPacket;

                    uc.Host = Config.Host;
                    if (Config.Port.HasValue)
                        uc.Port = Config.Port.Value;
                    
                    await uc.Connect();
                    await uc.Login("Integrator client", Config.Username, Config.Password);

                    // The license resource comes from the "UcServerLicense" custom setting;
                    // without it no resource is requested.
                    string resource = Config.CustomData.GetValueOrDefault("UcServerLicense", null);
                    if (resource != null)
                        await uc.RequestResource(resource);

                    _userData = await uc.GetMyUser();

                    // The device must be monitored first because its data supplies the EquipmentId
                    // and ShortName used by the next steps.
                    _deviceData = await uc.MonitorDevice(Config.Extension, DeviceMonitorId);
                    _equipmentData = await uc.GetEquipment(_deviceData.Value["EquipmentId"]);

                    // The equipment's LocalArea is passed as the fallback external number for the
                    // owner contact.
                    UpdateOwnerContact(_userData, _deviceData, _equipmentData.Value[@"LocationArea\LocalArea"]);
                    
                    // Call monitoring is registered last, after the owner contacts exist for
                    // events to refer to.
                    await uc.MonitorCalls(Config.Extension, CallsMonitorId);
                }
                catch (Exception)
                {
                    if (uc != null)
                        await uc.Disconnect();

                    throw;
                }

                // Reached only when every setup step succeeded.
                _uc = uc;
                
                return true;
            }
        }

        
        /// <summary>
        /// Builds two owner contacts: the internal one numbered by the device ShortName with the
        /// user's name, email and department, and the external one numbered by the user's DDI. For
        /// example, a user with an empty DDI on equipment whose LocalArea is "0123" gets an
        /// external number of "0123".
        /// </summary>
        private void UpdateOwnerContact(DbPacket userData, DbPacket deviceData, string localArea)
        {
            string sShortName = deviceData.Value["ShortName"];
            string sName = userData.Value["Name"];
            string sEmail = userData.Value["Email"];
            string sDepartment = userData.Value["Department"];
            string sDDI = userData.Value["DDI"];

            // An empty user department falls back to the department stored on the device.
            if (sDepartment.IsNullOrEmpty())
                sDepartment = deviceData.Value["Department"];

            if (sDDI.IsNullOrEmpty())
                sDDI = localArea;
            
            OwnerContactInt = CreateContact(
                new ContactInfo(sShortName, sName, null)
                {
                    InternalInfo = new()
                    {
                        Email = sEmail, Department = sDepartment
                    }
                }
            );
            
            OwnerContactExt = CreateContact(new (sDDI, sName, null));
        }
        
        /// <summary>
        /// Packets with an empty MonitorId are not monitor events and are dropped.
        /// </summary>
        private void UcOnPacket(object sender, UcPacketEventArgs e)
        {
            var sMonitorId = e.Packet.Value["MonitorId"];
            if (sMonitorId.Length > 0)
                OnMonitoredEvent(sMonitorId, e.Packet);
        }
        
        /// <summary>
        /// Monitor ids registered with the server; events come back carrying these ids, possibly
        /// followed by a colon and a suffix.
        /// </summary>
        private const string DeviceMonitorId = "MyDevice";
        private const string CallsMonitorId = "MyCalls";
        private const string PeerMonitorId = "Peer";
        
        /// <summary>
        /// Only the text before the first colon selects the target, so "Peer:42" goes to the peer
        /// feature and "MyCalls" to telephony; unknown prefixes are ignored. It runs on the
        /// client's event path without taking _ucLock.
        /// </summary>
        private void OnMonitoredEvent(string monitorId, DbPacket packet)
        {
            switch (monitorId.Split(':')[0])
            {
                // Device events replace the whole device snapshot with the packet's "Values"
                // sub-packet, which the keep-alive later reads "State" from.
                case DeviceMonitorId: _deviceData = packet.SubPacket("Values"); break;
                case CallsMonitorId: _telephonyFeature.ProcessEvent(packet); break;
                case PeerMonitorId: _peerFeature.ProcessEvent(packet); break;
            }
        }
        
        /// <summary>
        /// Raw traffic is logged under the device type name, decoded with Encoding.Default;
        /// UcOnSent does the same for outgoing data.
        /// </summary>
        private void UcOnReceived(object sender, UcDataEventArgs e)
        {
            DataLogger.Log(DeviceType.ToString(), DataDirection.Received, e.Buffer, Encoding.Default);
        }
        
        private void UcOnSent(object sender, UcDataEventArgs e)
        {
            DataLogger.Log(DeviceType.ToString(), DataDirection.Sent, e.Buffer, Encoding.Default);
        }
        
        /// <summary>
        /// Supplies the peer list, peer profile photos and per-peer monitoring, all through the
        /// owning device's client.
        /// </summary>
        private class UcPeerFeature : PeerFeature<UcServerDevice>
        {            
            private readonly UcServerDevice _p;

            /// <summary>
            /// Peer id to photo path, written by FetchPeers and by peer events and read by
            /// FetchPeerProfile; the concurrent map lets those run on different threads.
            /// </summary>
            private readonly ConcurrentDictionary<string /* UC peer ID */, string /* photo path */> _photoDict = new();

            public UcPeerFeature(UcServerDevice p) : base(p)
            {
                _p = p;
            }

            /// <summary>
            /// Throws when disconnected; the peer's id is taken from the returned data rather than
            /// from the argument.
            /// </summary>
            public override async Task<Peer> FetchPeerById(string id)
            {
                Logger.Trace("id: " + id);

                using (await Device._ucLock.ReaderLockAsync())
                {
                    var uc = Device._uc;
                    uc.ThrowIfNull("uc!");
                    
                    var peerData = await uc.FetchPeer(id);
                    return new Peer(this, peerData.Value["Id"], GetContactFromPeerData(peerData));
                }                
            }

            /// <summary>
            /// A null peer means the own profile, whose photo path comes from the user data;
            /// otherwise the path comes from the cache, so a peer never seen in FetchPeers or a
            /// peer event returns null. An empty path also returns null without contacting the
            /// server.
            /// </summary>
            public override async Task<PeerProfile> FetchPeerProfile(Peer peer)
            {
                using (await Device._ucLock.ReaderLockAsync())
                {
                    var uc = Device._uc;
                    uc.ThrowIfNull("uc!");

                    string sPath = peer == null
                        ? Device._userData.Value["photo"]
                        : _photoDict.GetValueOrDefault(peer.Id, null);

                    // Photo is an optional feature, so no photo is fine
                    if (sPath.IsNullOrEmpty())
                        return null;

                    RawImage photo = await uc.GetPicture(sPath);
                    return new PeerProfile { Photo = photo };
                }
            }
            
            /// <summary>
            /// The own profile is the null-peer case of FetchPeerProfile.
            /// </summary>
            public override Task<PeerProfile> FetchMyProfile()
            {
                return FetchPeerProfile(null);
            }

            /// <summary>
            /// Only the device whose config Id is "primary" lists peers; any other returns an empty
            /// array without touching the server. Users are listed first and devices after; hidden
            /// entries are skipped. Each entry sits in its own try, so a malformed entry is dropped
            /// without losing the rest.
            /// </summary>
            public override async Task<Peer[]> FetchPeers()
            {
                Logger.Trace();
                
                if (Device.Config.Id != "primary")
                    return new Peer[0];

                using (await Device._ucLock.ReaderLockAsync())
                {
                    var uc = Device._uc;
                    uc.ThrowIfNull("uc!");

                    var deviceData = await uc.FetchDevicePeers();
                    var userData = await uc.FetchUserPeers();

                    List<Peer> peers = new List<Peer>();
                    HashSet<string> hsPeerContacts = new HashSet<string>();
                    
                    foreach (var it in userData.SubPacket("Entities"))
                    {
                        try
                        {
                            if (IsTrue(it.Value["Hide"]))
                                continue;

                            // Records the user's current number so a device with the same
                            // ShortName is not listed twice; hidden users are skipped before this,
                            // so their devices still appear.
                            hsPeerContacts.Add(it.Value["CurrentTel"]);

                            // Only user entries cache a photo path; device entries add none.
                            _photoDict[it.Value["Id"]] = it.Value["photo"];
                            
                            peers.Add(new Peer(this, it.Value["Id"], GetContactFromPeerData(it),
                                emailAddress: it.Value["email"]));
                        }
                        catch (Exception)
                        {
                            // ignore
                        }
                    }

                    foreach (var it in deviceData.SubPacket("Entities"))
                    {
                        try
                        {
                            if (IsTrue(it.Value["Hide"]))
                                continue;

                            // Add returns false for a number already seen, which drops devices
                            // matching a user's CurrentTel and repeated device ShortNames; for
                            // example a user on "201" and a device named "201" yield only the user
                            // peer.
                            if (!hsPeerContacts.Add(it.Value["ShortName"]))
                                continue;
                            
                            peers.Add(new Peer(this, it.Value["Id"], GetContactFromPeerData(it)));
                        }
                        catch (Exception)
                        {
                            // ignore
                        }
                    }

                    return peers.ToArray();
                }
            }

            /// <summary>
            /// A ClassType starting with "U" marks a user, numbered by CurrentTel; anything else,
            /// including an empty ClassType, is an extension numbered by ShortName.
            /// </summary>
            private static Contact GetContactFromPeerData(DbPacket peer)
            {
                string sType = peer.Value["ClassType"];
                bool user = sType.Left(1) == "U";

                var ci = new ContactInfo(user ? peer.Value["CurrentTel"] : peer.Value["ShortName"], peer.Value["Name"], peer.Value["Id"])
                {
                    InternalInfo = new()
                    {
                        Type = user ? InternalContactType.User : InternalContactType.Extension,
                        Email = peer.Value["Email"],
                        Department = peer.Value["Department"],
                        Ddi = peer.Value["DDI"]
                    }
                };
                
                return Contact.Create(ci);
            }            
            
            /// <summary>
            /// Unlike the other methods it returns Detached instead of throwing when disconnected.
            /// </summary>
            protected override async Task<MonitorResult> InnerMonitorPeer(Peer peer)
            {
                Logger.Trace($"peer:{peer}");

                using (await Device._ucLock.ReaderLockAsync())
                {
                    var uc = Device._uc;                    
                    if (uc == null)
                        return MonitorResult.Detached;
                    
                    // The flag tells the server whether the peer is a user, read from the
                    // contact's internal type set in GetContactFromPeerData.
                    var rsp = await uc.MonitorPeer(peer.Id, peer.Contact.Cast<InternalContact>().Type == InternalContactType.User);
                    // Only the exact text "SUCCESS" counts as valid; any other result, including
                    // an empty one, gives Invalid.
                    return rsp.Value["Result"] == "SUCCESS" ? MonitorResult.Valid : MonitorResult.Invalid;
                }                
            }

            protected override async Task InnerUnmonitorPeer(Peer peer)
            {
                Logger.Trace($"peer:{peer}");

                using (await Device._ucLock.ReaderLockAsync())
                {
                    var uc = Device._uc;
                    uc.ThrowIfNull("uc!");
                    
                    await uc.UnmonitorPeer(peer.Id);
                }
            }

            public override int PeerCacheInterval => 60;
            
            /// <summary>
            /// ADD, INITIAL and UPDATE events all refresh a peer's hook state, call direction and
            /// online flag; REMOVE and other events change nothing. The event name is upper-cased,
            /// so its letter case does not matter.
            /// </summary>
            internal void ProcessEvent(DbPacket packet)
            {
                string sId = packet.Value["Id"];

                switch (packet.Value["Event"].ToUpper())
                {
                    case "ADD":
                    case "INITIAL":
                    case "UPDATE":
                        
                        var vals = packet.SubPacket("Values");

                        HookState hookState = vals.Value["State"].GetValueOrDefault(UcToHookStateMap, HookState.Unknown);
                        
                        var additionalData = new Dictionary<string, object> 
                        {
                            { "DirectionState", vals.Value["DirectionState"].GetValueOrDefault(UcToDirectionMap, CallDirection.None) },
                            { "HookState", hookState },
                            {"IsOnline", packet.Value["UserState"]== "ONLINE"}
                        };
                        
                        // A non-empty ContactState becomes an OtherParty contact with that text as
                        // its name and an empty number.
                        if (packet.Value["ContactState"].Length > 0)
                        {
                            var ci = new ContactInfo("", packet.Value["ContactState"], null);
                            additionalData["OtherParty"] = Device.CreateContact(ci);
                        }
        
                        // Null when the peer is not monitored, in which case only the photo cache
                        // below is updated.
                        var peer = GetMonitoredPeerById(sId);

                        // The photo path is cached even for unmonitored peers so a later profile
                        // fetch can use it.
                        _photoDict[packet.Id] = packet.Value["Values\\Photo"];
                        peer?.Info.UpdateFrom(additionalData);
                        break;
                    
                    case "REMOVE":
                        break;
                }
            }
        }

        #region Telephony feature related code
        /// <summary>
        /// Each call action sends one SendCommand on the device id with the command name and the
        /// call's host id, followed by name/value pairs such as "Destination" and a number; unused
        /// pairs are passed as "" and null. Responses are not read, so only thrown errors reach the
        /// caller.
        /// </summary>
        private class UcTelephonyFeature : TelephonyFeature<UcServerDevice>
        {
            public UcTelephonyFeature(UcServerDevice device) : base(device)
            {}

            /// <summary>
            /// Calls built by the hub for this device are UcServerCall objects.
            /// </summary>
            public override Call CreateCall(CallUpdateInfo info)
            {
                return new UcServerCall(this, info);
            }

            /// <summary>
            /// The held call goes in the call slot and the consult call as ConsultId;
            /// TransferComplete uses the same layout.
            /// </summary>
            public override async Task Conference(Call heldcall, Call consultcall)
            {
                Logger.Trace($"heldcall: {heldcall}, consultcall: {consultcall}");
                
                using (await Device._ucLock.ReaderLockAsync())
                {
                    var uc = Device._uc;
                    uc.ThrowIfNull("uc!");

                    var rsp = await uc.SendCommand(Device._deviceData.Id, "ConferenceComplete", heldcall.HostId, "ConsultId", consultcall.HostId, "", null, "", null, "", null);
                }
            }

            public override async Task Deflect(Call call, PreparedNumber destination)
            {
                Logger.Trace($"call: {call}, destination: {destination}");
                
                // An empty dial string is rejected before the lock is taken or anything is sent.
                string sNumber = destination.DialString;
                if (sNumber.Length == 0)
                    throw new InvalidOperationException("No destination provided");

                using (await Device._ucLock.ReaderLockAsync())
                {
                    var uc = Device._uc;
                    uc.ThrowIfNull("uc!");

                    var rsp = await uc.SendCommand(Device._deviceData.Id, "Deflect", call.HostId, "Destination", sNumber, "", null, "", null, "", null);
                }
            }

            public override async Task<Call> FeatureCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                Logger.Trace($"destination: {destination}");

                string sCode = "";
                string sState = "";
                
                using (await Device._ucLock.ReaderLockAsync())
                {
                    var uc = Device._uc;
                    uc.ThrowIfNull("uc!");

                    var rsp = await Device._uc.SendCommand(Device._deviceData.Id, "Feature", "", "Feature", sCode, "State", sState, "", null, "", null);
                    return null;
                }
            }

            public override async Task Hangup(Call call)
            {
                Logger.Trace($"call: {call}");
                
                using (await Device._ucLock.ReaderLockAsync())
                {
                    var uc = Device._uc;
                    uc.ThrowIfNull("uc!");

                    var rsp = await uc.SendCommand(Device._deviceData.Id, "Hangup", call.HostId, "", null, "", null, "", null, "", null);
                }
            }

            public override async Task Hold(Call call)
            {
                Logger.Trace($"call: {call}");
                
                using (await Device._ucLock.ReaderLockAsync())
                {
                    var uc = Device._uc;
                    uc.ThrowIfNull("uc!");

                    var rsp = await uc.SendCommand(Device._deviceData.Id, "Hold", call.HostId, "", null, "", null, "", null, "", null);
                }
            }

            protected override async Task<Call> InnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null)
            {
                Logger.Trace($"destination: {destination}");
                
                using (await Device._ucLock.ReaderLockAsync())
                {
                    var uc = Device._uc;
                    uc.ThrowIfNull("uc!");

                    // A lowercase GUID is sent as NewConnectionId and reused as the host id of the
                    // locally registered call, so both sides name the call the same way.
                    string sNewId = Guid.NewGuid().ToString().ToLower();

                    string sNumber = destination.DialString;
                    if (sNumber.Length == 0)
                        throw new InvalidOperationException("No destination provided");

                    var rsp = await uc.SendCommand(Device._deviceData.Id, "MakeCall", "", "Destination", sNumber, "NewConnectionId", sNewId, "", null, "", null);
                    // The call is registered at once as an outgoing Dialing call owned by this
                    // device, before any server event arrives.
                    var ci = new CallUpdateInfo(sNewId, CallState.Dialing)
                    {
                        Direction = CallDirection.Outgoing, IsCallerOwner = true, Called = Device.CreateContact(new ContactInfo(sNumber, null, null))
                    };
                    
                    return CallHub.UpdateCall(ci);
                }
            }

            /// <summary>
            /// Sends "Pickup" with the number as Destination and returns null, so callers get no
            /// Call object from this method.
            /// </summary>
            public override async Task<Call> PickupCall(PreparedNumber destination, DialingEndpoint dialingEndpoint)
            {
                Logger.Trace($"destination: {destination}");
                
                using (await Device._ucLock.ReaderLockAsync())
                {
                    var uc = Device._uc;
                    uc.ThrowIfNull("uc!");

                    string sNumber = destination.DialString;
                    if (sNumber.Length == 0)
                        throw new InvalidOperationException("No destination provided");

                    var rsp = await uc.SendCommand(Device._deviceData.Id, "Pickup", "", "Destination", sNumber, "", null, "", null, "", null);
                    return null;
                }
            }

            /// <summary>
            /// Digits are forwarded unchanged as the Dtmf value, with no check on their content.
            /// </summary>
            public override async Task SendDigits(Call call, string digits)
            {
                Logger.Trace($"call: {call}, digits: {digits}");
                
                using (await Device._ucLock.ReaderLockAsync())
                {
                    var uc = Device._uc;
                    uc.ThrowIfNull("uc!");

                    var rsp = await uc.SendCommand(Device._deviceData.Id, "SendDtmf", call.HostId, "Dtmf", digits, "", null, "", null, "", null);
                }
            }

            public override async Task TransferComplete(Call heldcall, Call consultcall)
            {
                Logger.Trace($"heldcall: {heldcall}, consultcall: {consultcall}");
                
                using (await Device._ucLock.ReaderLockAsync())
                {
                    var uc = Device._uc;
                    uc.ThrowIfNull("uc!");

                    var rsp = await uc.SendCommand(Device._deviceData.Id, "TransferComplete", heldcall.HostId, "ConsultId", consultcall.HostId, "", null, "", null, "", null);
                }
            }

            protected override async Task InnerUnhold(Call call)
            {
                Logger.Trace($"call: {call}");
                
                using (await Device._ucLock.ReaderLockAsync())
                {
                    var uc = Device._uc;
                    uc.ThrowIfNull("uc!");

                    var rsp = await uc.SendCommand(Device._deviceData.Id, "Unhold", call.HostId, "", null, "", null, "", null, "", null);
                }
            }

            protected override async Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint)
            {
                Logger.Trace($"call: {call}");
                
                using (await Device._ucLock.ReaderLockAsync())
                {
                    var uc = Device._uc;
                    uc.ThrowIfNull("uc!");

                    var rsp = await uc.SendCommand(Device._deviceData.Id, "Answer", call.HostId, "", null, "", null, "", null, "", null);
                }
            }

            /// <summary>
            /// ADD, INITIAL and UPDATE push the call's state, direction and parties into the call
            /// hub; REMOVE deletes the call by its host id. For example, Event "update" with State
            /// "ringing" and Completed "0" updates the call as Ringing.
            /// </summary>
            internal void ProcessEvent(DbPacket packet)
            {                
                Logger.Trace($"packet: {packet}");
                
                string sId = packet.Value["Id"];

                switch (packet.Value["Event"].ToUpper())
                {
                    case "ADD":
                    case "INITIAL":
                    case "UPDATE":

                        var vals = packet.SubPacket("Values");
                        
                        CallState state = vals.Value["State"].GetValueOrDefault(UcToCallStateMap);
                        CallDirection direction = vals.Value["Direction"].GetValueOrDefault(UcToDirectionMap);

                        // Calls whose state reads None or that are marked Completed "1" are not
                        // updated; their removal arrives as a REMOVE event.
                        if (state != CallState.None && vals.Value["Completed"] != "1")
                        {
                            var ciC = new ContactInfo(vals.Value["Call\\CallerContact\\Tel"], vals.Value["Call\\CallerContact\\DisplayName"], vals.Value["Call\\CallerContact\\Id"]);
                            var ciD = new ContactInfo(vals.Value["Call\\CalledContact\\Tel"], vals.Value["Call\\CalledContact\\DisplayName"], vals.Value["Call\\CalledContact\\Id"]);

                            var ci = new CallUpdateInfo(sId, state)
                            {
                                Caller = Device.CreateContact(ciC), Called = Device.CreateContact(ciD), Direction = direction
                            };

                            CallHub.UpdateCall(ci);
                        }
                        break;

                    case "REMOVE":
                        CallHub.RemoveCallByHostId(sId);
                        break;
                }
            }
        }
        #endregion
        #region Call history feature related code
        /// <summary>
        /// Turns the server's call history entries for the own device into CallHistoryItem objects.
        /// </summary>
        private class UcCallHistoryFeature : CallHistoryFeature<UcServerDevice>
        {
            public UcCallHistoryFeature(UcServerDevice p) : base(p)
            {}

            public override async Task<CallHistoryItem[]> FetchCallHistory()
            {
                Logger.Trace();
                
                using (await Device._ucLock.ReaderLockAsync())
                {
                    var uc = Device._uc;
                    uc.ThrowIfNull("uc!");
                    
                    var dbp = await uc.FetchCallHistory(Device._deviceData.Id, 1);
                    var list = new List<CallHistoryItem>();

                    foreach (var it in dbp.SubPacket("Entities"))
                    {
                        try
                        {
                            var callerContactInfo = new ContactInfo(it.Value["CallHistory\\CallerTel"], it.Value["CallerContact\\Name"], it.Value["CallerContact\\ForeignId"]);
                            var calledContactInfo = new ContactInfo(it.Value["CallHistory\\CalledTel"], it.Value["CalledContact\\Name"], it.Value["CalledContact\\ForeignId"]);

                            // An unparseable total duration counts as 0 seconds.
                            if (!int.TryParse(it.Value["CallHistory\\DurationTotal"], out int iDura))
                                iDura = 0;

                            // ParseExact yields an unspecified-kind time that ToUniversalTime
                            // treats as local, so the server time is read as local time; an entry
                            // whose Start does not match the pattern throws and is skipped by the
                            // catch.
                            DateTime startUtc = DateTime.ParseExact(it.Value["Start"], "yyyy/MM/dd HH:mm:ss",
                                CultureInfo.InvariantCulture).ToUniversalTime();

                            // IsAnswered is false only when Missed is "1" or "true"; IsExternal is
                            // true whenever the Trunk lookup returns anything other than the "XXX"
                            // fallback.
                            list.Add(new CallHistoryItem(this, it.Value["Id"])
                            {
                                CallerContact = Device.CreateContact(callerContactInfo),
                                CalledContact = Device.CreateContact(calledContactInfo),
                                Direction = it.Value["Direction"].GetValueOrDefault(UcToDirectionMap),
                                Duration = TimeSpan.FromSeconds(iDura),
                                IsAnswered = !IsTrue(it.Value["CallHistory\\Missed"]),
                                IsExternal = it.GetString("CallHistory\\Trunk", "XXX") != "XXX",
                                StartTimeUtc = startUtc
                            });
                        }
                        catch (Exception ex)
                        {
                            // catch but ignore
                        }
                    }

                    return list.ToArray();
                }
            }
        }
        #endregion
        
        /// <summary>
        /// Only stores the config and returns it; the connection is opened later by the keep-alive
        /// loop.
        /// </summary>
        protected override Task<object> InnerLoad(DeviceLoadInfo cfg)
        {
            Config = cfg;

            return Task.FromResult<object>(cfg);
        }

        /// <summary>
        /// Closes the connection and reports the device as Offline.
        /// </summary>
        protected override Task InnerUnload(bool reset)
        {
            return DropConnection(HookState.Offline);
        }

        /// <summary>
        /// Disposes only the peer feature; the connection itself is closed by InnerUnload.
        /// </summary>
        public void Dispose()
        {
            _peerFeature?.Dispose();
        }
    }
}
