/*
 * Adapts one calling account to the device framework: a token-authenticated
 * DaldevanConnectionObject is kept in an AsyncLocked slot that the keep-alive loop fills on
 * demand, refreshes every five seconds and clears whenever anything fails. The connection pushes
 * call events into the telephony feature's ProcessCallEvent, which turns callStart,
 * participantsUpdate and callEnd into CallHub updates. The peer feature reads its peer list
 * through the same slot. Outgoing calls bypass the connection and go to the platform after the
 * number is normalized against the owner's area. Loading sets the owner contact; unloading drops
 * the connection and, on reset, erases the cached tokens.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Device.Daldevan.Client.DTO;
using Device.Daldevan.Client.WsDto;
using Device.Daldevan.Extensions;
using Device.Daldevan.Msal;
using IXRIRIX.Common;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;
using Logger = IXRIRIX.Common.Logging.Logger;

namespace Device.Daldevan
{
    [DeviceDescription("Microsoft Teams (daldevan)", DeviceType = DeviceType.DaldevanTeams)]
    public class DaldevanDevice : DeviceBase
    {
        public const DeviceType DaldevanDeviceType = DeviceType.DaldevanTeams;

        /// <summary>
        /// Peers are listed through the connection, but single-peer monitoring always reports
        /// MonitorResult.Invalid and unmonitoring does nothing.
        /// </summary>
        private class DaldevanPeerFeature : PeerFeature<DaldevanDevice>
        {
            public DaldevanPeerFeature(DaldevanDevice parent) : base(parent)
            {
            }

            protected override MonitoredPeer CreateMonitoredPeer(Peer peer)
            {
                return new DaldevanMonitoredPeer(peer);
            }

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
                // Reads through the shared Connection slot, the same one that
                // CreateConnectionIfNeeded fills and DropConnection clears.
                return Device.Connection.ReaderLockForResult(d => d.FetchPeers(this), true);
            }

            public override Task<Peer> FetchPeerById(string id)
            {
                throw new NotImplementedException();
            }
        }

        private class DaldevanTelephonyFeature : TelephonyFeature<DaldevanDevice>
        {
            public DaldevanTelephonyFeature(DaldevanDevice device) : base(device)
            {
            }

            protected override Task<Call> InnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null)
            {
                // The owner's number supplies the area used to interpret the dial string, and it
                // exists only when the owner contact is an ExternalContact.
                var ownerPhoneNumber = (Device.OwnerContactExt as ExternalContact)?.Number;
                string newTarget = destination.DialString;
                if(ownerPhoneNumber != null)
                {
                    // If the owner has no number or AreaProvider rejects the combination, the raw
                    // dial string is used unchanged; otherwise the number becomes "+" followed by
                    // cdp.Tel.
                    var cdp = AreaProvider.Default.CreateNumber(destination.DialString, ownerPhoneNumber.Area);

                    if(cdp.IsValid)
                    {
                        newTarget = "+" + cdp.Tel;
                    }
                }

                Platform.Current.MakeCallToTeams(newTarget);
                // No Call is returned here; the call reaches CallHub only later, through the
                // callStart event handled in ProcessCallEvent.
                return Task.FromResult<Call>(null);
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

            public override Call CreateCall(CallUpdateInfo info)
            {
                // Each call CallHub creates is a DaldevanCall, which is the type
                // OnParticipantsUpdate casts back to.
                return new DaldevanCall(this, info);
            }

            private void OnCallEnd(CallDto dto)
            {
                CallHub.RemoveCallByHostId(dto.CallId, true);
            }

            /// <summary>
            /// Registers the call as Ringing, with its direction judged against the current user,
            /// and stores the whole event DTO in Data; caller or callee stays null when the event
            /// lacks it.
            /// </summary>
            private void OnCallStart(DaldevanConnectionObject obj, CallDto dto)
            {
                var called = dto.Callee?.CreateContact(Device);
                var caller = dto.Caller?.CreateContact(Device);
                var dir = dto.GetCallDirection(obj.CurrentUserId);
                CallHub.UpdateCall(new CallUpdateInfo(dto.CallId, CallState.Ringing)
                {
                    Direction = dir,
                    Caller = caller,
                    Called = called,
                    Data = dto
                });
            }

            /// <summary>
            /// Participant updates are only sent to the owner or callee
            /// </summary>
            private void OnParticipantsUpdate(DaldevanConnectionObject obj, CallDto dto)
            {
                // A null result means CallHub does not know this CallId, for example because no
                // callStart was seen, and the update is then dropped with a warning.
                var call = (DaldevanCall) CallHub.GetCallById(dto.CallId);
                if(call == null)
                {
                    Logger.Warning($"Call not found: {dto.CallId}");
                    return;
                }

                // Collects the distinct user ids of participants whose role is
                // ApplicationInstance; only these ids are looked up as call queues.
                var userIds = dto.Participants
                    .ToEnumerableWithNullCheck()

                    // sip extensions are also shown as contacts in the update and we don't want that
                    .Where(w => w.Role == "ApplicationInstance")

                    .Where(w => w.UserId != null)
                    .Select(s => s.UserId)
                    .ToSet();
                // Takes the first id that resolves to a call queue; if none does, the queue
                // already stored on the call is kept, and it may be null.
                var acdGroupDto = userIds
                        .Select(f => obj.FindCallQueueDtoByIdOnTelSys(f))
                        .Where(w => w != null)
                        .FirstOrDefault()
                    ?? call.CallQueue;

                var acdGroup = acdGroupDto?.CreateContact(Device);

                // Participants with neither a display name nor a phone number are ignored in every
                // step below.
                var participantsDto = dto.Participants.ToEnumerableWithNullCheck()
                    .Where(w => !w.DisplayName.IsNullOrEmpty() || !w.PhoneNumber.IsNullOrEmpty())
                    .ToArray();

                var caller = participantsDto
                    .Where(w => call.CheckContactDtoIsCallerOrCalled(w) == 0)
                    .ToArray();
                // Example: two participants A and B return 0, the initial callee is C and the
                // initial caller is D; the call becomes a Connected meeting with participants [A,
                // B, C, D], named "Meeting: A / B / C / D", and transfer detection is skipped.
                if (caller.Length > 1)
                {
                    // wow, its a new conference
                    var c = caller.Select(s => s.CreateContact(Device)).ToList();

                    if(call.InitialDto.Callee != null)
                        c.Add(call.InitialDto.Callee.CreateContact(Device));
                    if (call.InitialDto.Caller != null)
                        c.Add(call.InitialDto.Caller.CreateContact(Device));

                    var calleeName = $"Meeting: {string.Join(" / ", c.Select(w => w.DisplayName))}";
                    // The called party of a meeting is a made-up contact whose only real content
                    // is the joined name.
                    var calleeContact = Device.CreateContact(new ContactInfo(string.Empty, calleeName)
                    {
                        InternalInfo = new ContactInfo.InternalContactInfo()
                        {
                            Email = string.Empty
                        }
                    });
                    CallHub.UpdateCall(new CallUpdateInfo(dto.CallId, CallState.Connected)
                    {
                        Called = calleeContact,
                        Participants = c.ToArray(),
                        Direction = CallDirection.Meeting,
                        AcdGroup = acdGroup,
                        AcdGroupId = acdGroup?.ForeignId
                    });
                    return;
                }

                // By default the state is reported as Update and the call's current direction is
                // kept; the branches below may override both.
                var state = CallState.Update;
                var direction = call.Direction;
                Contact newCaller = null;
                Contact newCalled = null;
                CallDto.ContactDto thisCall;

                // detect transfer-states
                if (call.InitialDto.IsNormalCall())
                {
                    // On a normal call, the audio state is read from the current user's own
                    // participant entry.
                    thisCall = participantsDto
                        .FirstOrDefault(w => w.UserId != null && w.UserId.Equals(obj.CurrentUserId));

                    var newCallerDto =
                        participantsDto.FirstOrDefault(w => call.CheckContactDtoIsCallerOrCalled(w) == -1);
                    var newCalledDto =
                        participantsDto.FirstOrDefault(w => call.CheckContactDtoIsCallerOrCalled(w) == 1);

                    // When no participant returns -1 or 1, the caller or called party already
                    // stored on the call is kept.
                    newCaller = newCallerDto?.CreateContact(Device) ?? call.CallerContact;
                    newCalled = newCalledDto?.CreateContact(Device) ?? call.CalledContact;
                }
                else
                {
                    // Here caller may be empty; firstCaller is then null and the stored caller is
                    // kept.
                    var firstCaller = caller.FirstOrDefault();
                    thisCall = firstCaller;
                    // When the event names neither party, the call is treated as an incoming call
                    // to the owner; otherwise the direction follows whether the event's caller is
                    // the current user.
                    if (dto.Caller == null && dto.Callee == null)
                    {
                        direction = CallDirection.Incoming;
                        newCaller = firstCaller?.CreateContact(Device) ?? call.CallerContact;
                        newCalled = Device.OwnerContactExt;
                    }
                    else
                    {
                        direction = dto.Caller?.UserId == obj.CurrentUserId ? CallDirection.Outgoing : CallDirection.Incoming;
                        newCaller = dto.Caller?.CreateContact(Device) ?? call.CallerContact;
                        newCalled = dto.Callee?.CreateContact(Device) ?? call.CalledContact;
                    }
                }

                if (thisCall?.MediaState?.Audio != null)
                {
                    // "Inactive" means Held only when the call has already been Connected at some
                    // point, so an inactive leg that never connected keeps the Update state; any
                    // other audio value also keeps Update.
                    if (thisCall.MediaState.Audio == "Inactive" &&
                        call.CallStateHistory.Any(a => a.State == CallState.Connected))
                        state = CallState.Held;
                    else if (thisCall.MediaState.Audio == "Active")
                        state = CallState.Connected;
                }

                var updateDto = caller.FirstOrDefault();
                // A found queue together with a caller participant overrides the branches above:
                // that participant becomes the caller, the initial caller becomes the called
                // party, and the direction becomes incoming.
                if (updateDto != null && acdGroupDto != null)
                {
                    newCaller = updateDto.CreateContact(Device);
                    // Without an initial caller the called party found above is kept.
                    newCalled = call.InitialDto.Caller?.CreateContact(Device) ?? newCalled;
                    direction = CallDirection.Incoming;
                }

                // Unlike OnCallStart, Data here carries the queue DTO, which may be null, not the
                // event DTO.
                CallHub.UpdateCall(new CallUpdateInfo(dto.CallId, state)
                {
                    Direction = direction,
                    AcdGroup = acdGroup,
                    AcdGroupId = acdGroup?.ForeignId,
                    Called = newCalled,
                    Caller = newCaller,
                    Data = acdGroupDto
                });
            }

            /// <summary>
            /// Passed as the event callback to DaldevanConnectionObject.Create; event types it does
            /// not know are only traced.
            /// </summary>
            public void ProcessCallEvent(DaldevanConnectionObject obj, CallDto dto)
            {
                switch (dto.Type)
                {
                    case "participantsUpdate":
                    {
                        OnParticipantsUpdate(obj, dto);
                        break;
                    }

                    case "callStart":
                    {
                        OnCallStart(obj, dto);
                        break;
                    }

                    case "callEnd":
                    {
                        OnCallEnd(dto);
                        break;
                    }

                    default:
                    {
                        Logger.Trace($"Unknown event type: {dto.Type}");
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Holds null while disconnected, and is replaced only through UpdateObject in
        /// CreateConnectionIfNeeded and DropConnection.
        /// </summary>
        private AsyncLocked<DaldevanConnectionObject> Connection { get; } = new AsyncLocked<DaldevanConnectionObject>();

        private readonly DaldevanPeerFeature _peerFeature;
        private readonly DaldevanTelephonyFeature _telephonyFeature;

        private readonly MsalTokenProvider _msalTokenProvider;

        public DaldevanDevice(IKeyValueStorageFactory storageFactory) : base(DaldevanDeviceType)
        {
            _peerFeature = new DaldevanPeerFeature(this);
            // Tokens are cached in common storage under "daldevan.bin" and are erased by
            // InnerUnload when reset is requested.
            _msalTokenProvider = new MsalTokenProvider(storageFactory.GetCommonStorage(), "daldevan.bin");
            _telephonyFeature = new DaldevanTelephonyFeature(this);
        }

        public override IFeature GetFeature(FeatureType type)
        {
            // Only the peer and telephony features exist; every other type yields null.
            return type switch
            {
                FeatureType.Peer => _peerFeature,
                FeatureType.Telephony => _telephonyFeature,
                _ => null
            };
        }

        private Task CreateConnectionIfNeeded()
        {
            return Connection.UpdateObject(async _ =>
            {
                // An existing connection is returned unchanged, so repeated keep-alive iterations
                // reconnect only after DropConnection has cleared the slot.
                if (_ != null)
                    return _;

                DaldevanConnectionObject newObj = null;
                try
                {
                    newObj = await DaldevanConnectionObject.Create(_msalTokenProvider, LoadInfo.Username, _telephonyFeature.ProcessCallEvent);
                    await newObj.Initialize();

                    // The device is marked ready only after Initialize succeeds.
                    ReadyState(true);
                    return newObj;
                }
                catch (Exception ex)
                {
                    Logger.Warning($"Creating connection to Daldevan failed: {ex.Message}");
                    // A connection that was created but failed to initialize is disposed before
                    // the exception is rethrown.
                    newObj?.Dispose();
                    throw;
                }
            });
        }

        protected override async Task KeepAliveProc(KeepAliveState arg)
        {
            // The keep-alive loop runs again 5000 ms after each iteration.
            arg.NextIterationDelay = 5 * 1000;

            try
            {
                await CreateConnectionIfNeeded();

                await Connection.ReaderLock(obj => obj.Refresh(), true);
            }
            catch
            {
                // Any failure, during connecting or during refresh, tears the connection down so
                // the next iteration starts again from Create; the rethrow still reports the
                // failure to the caller.
                await DropConnection();
                throw;
            }
        }

        protected override Task<object> InnerLoad(DeviceLoadInfo cfg)
        {
            // The owner contact supplies the area for outgoing numbers and serves as the called
            // party for incoming calls that name no parties.
            OwnerContactExt = CreateContact(new ContactInfo(cfg.ExternalTel, cfg.OwnerName, cfg.UserId));
            return Task.FromResult<object>(null);
        }

        protected override async Task InnerUnload(bool reset)
        {
            try
            {
                await DropConnection();
            }
            finally
            {
                // Tokens are erased in finally, so a reset still clears them even when dropping
                // the connection throws.
                if (reset)
                {
                    await _msalTokenProvider.Erase();
                }
            }
        }

        private Task DropConnection()
        {
            // Handles an empty slot, marks the device not ready and stores null, which lets
            // CreateConnectionIfNeeded build a new connection.
            return Connection.UpdateObject(o =>
            {
                o?.Dispose();
                IsReady = false;
                return Task.FromResult<DaldevanConnectionObject>(null);
            });
        }
    }
}
