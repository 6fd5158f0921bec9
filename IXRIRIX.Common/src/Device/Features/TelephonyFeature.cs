/*
 * Provides the shared call-control layer for telephony device features, keeping call state in a
 * CallHub and leaving the device-specific operations abstract. The constructor creates the hub and
 * re-raises its call, hook and DND events from this feature. Operations that would leave two calls
 * connected first put the others on hold: MakeCall becomes a consult transfer while a call is
 * connected, and Answer and Unhold hold the other connected calls before acting. A blind transfer
 * pairs the original call with a consult call in a single pending record guarded by an async lock,
 * and updates of the consult call later complete or cancel it once.
 */
using Nito.AsyncEx;
using System;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Device.Features
{
    /// <summary>
    /// Base class for all Telephony Devices
    /// </summary>
    /// <seealso cref="UC.Common.Device.Feature{T}" />
    /// <seealso cref="UC.Common.Device.Features.ITelephonyFeature" />
    public abstract class TelephonyFeature<T> : Feature<T>, ITelephonyFeature where T : IDevice
    {
        public const string SipPrefix = "sip:";

        /// <summary>
        /// Pairs the held original call with the consult call of a pending blind transfer, so
        /// HandleTransferBlind can later pass both to TransferComplete or TransferCancel.
        /// </summary>
        private class TransferCallObject
        {
            public Call InitialCall { get; }
            public Call ConsultCall { get; }

            public TransferCallObject(Call initialCall, Call consultCall)
            {
                InitialCall = initialCall;
                ConsultCall = consultCall;
            }
        }

        public event EventHandler<DataEventArgs> Data;

        /// <summary>
        /// Gets all calls.
        /// </summary>
        /// <value>
        /// All calls.
        /// </value>
        public Call[] Calls => CallHub.Calls;
        /// <summary>
        /// Built from Device.LoadInfo on every read, so each read yields new DialingEndpoint
        /// objects; when LoadInfo or its endpoint list is null, one default endpoint for this
        /// feature is returned instead.
        /// </summary>
        public virtual DialingEndpoint[] DialingEndpoints => Device.LoadInfo?.DialingEndpoints?
            .Select(s => new DialingEndpoint(this, s.Id, s.LineId, s.DeviceClass, s.Name, s.IsPrimary)
            {
                Ordinal = s.Ordinal
            })
            .ToArray() ?? new[] { DialingEndpoint.Default(this) };

        public event EventHandler<DndChangedEventArgs> DndChanged;
        public event EventHandler<HookStateChangedEventArgs> HookStateChanged;
             
        /// <summary>
        /// At most one blind transfer is pending; a second TransferBlind overwrites the record.
        /// HandleTransferBlind clears it once the consult call connects or fails.
        /// </summary>
        private TransferCallObject _blindTransferObject;
        /// <summary>
        /// Taken with await, so callers wait asynchronously instead of blocking a thread while
        /// another caller holds it.
        /// </summary>
        private readonly AsyncLock _blindTransferObjectLock = new AsyncLock();
        
        /// <summary>
        /// Initializes a new instance of the <see cref="TelephonyFeature{T}"/> class.
        /// </summary>
        /// <param name="device">The telephony device instance.</param>
        protected TelephonyFeature(T device) : base(device)
        {
            CallHub = new CallHub(this);
            // Each forwarding handler swaps the hub for this feature as sender, so subscribers see
            // the feature rather than the hub.
            CallHub.CallCreated += (sender, e) => CallCreated?.Invoke(this, e);
            CallHub.CallRemoved += (sender, e) => CallRemoved?.Invoke(this, e);
            CallHub.HookStateChanged += (sender, e) => HookStateChanged?.Invoke(this, e);
            CallHub.DndChanged += (sender, args) => DndChanged.Raise(this, args);
        }

        /// <summary>
        /// Virtual factory, so a subclass can return its own Call type for new call updates.
        /// </summary>
        public virtual Call CreateCall(CallUpdateInfo info) 
            => new Call(this, info);

        public Task<Call> MakeCall(PreparedNumber destination, DialingEndpoint dialingEndpoint = null, string origin = null)
        {
            // When a call is already connected, the new dial is turned into a consult transfer
            // from that call (held, then marked HeldXfer); the origin argument is not passed on in
            // that path.
            var call = Calls.FirstOrDefault(f => f.CallState == CallState.Connected);

            if (call != null)
                return TransferConsult(call, destination, dialingEndpoint);

            return InnerMakeCallAsync(destination, dialingEndpoint, origin);
        }

        protected abstract Task<Call> InnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null);

        public abstract Task<Call> FeatureCall(PreparedNumber destination, DialingEndpoint dialingEndpoint);

        public abstract Task<Call> PickupCall(PreparedNumber destination, DialingEndpoint dialingEndpoint);
        /// <summary>
        /// Holds every other connected call first, so after answering only the answered call should
        /// remain connected.
        /// </summary>
        public async Task Answer(Call call, DialingEndpoint dialingEndpoint)
        {
            await HoldConnectedCalls(call);
            await InnerAnswer(call, dialingEndpoint);
        }
        protected abstract Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint);

        public abstract Task Hangup(Call call);

        public virtual Task SetPreferredEndpoint(DialingEndpoint e = null)
            => Task.CompletedTask;

        public virtual Task Mute(Call call)
            => throw new NotImplementedException();
        public virtual Task Unmute(Call call)
            => throw new NotImplementedException();

        public abstract Task Hold(Call call);

        /// <summary>
        /// Same order as Answer: other connected calls are held before this one is resumed.
        /// </summary>
        public async Task Unhold(Call call)
        {
            await HoldConnectedCalls(call);
            await InnerUnhold(call);
        }

        protected abstract Task InnerUnhold(Call call);

        public virtual Task SendDigits(Call call, string digits)
            => Task.CompletedTask;

        public abstract Task Deflect(Call call, PreparedNumber destination);

        /// <summary>
        /// Dials the consult call, stores the pending record, marks the consult call locally as
        /// Transfering toward the destination, and then subscribes so each update of that call runs
        /// HandleTransferBlind on the thread pool.
        /// </summary>
        public virtual async Task TransferBlind(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint)
        {
            var consultCall = await call.TransferConsult(destination, dialingEndpoint);

            using (await _blindTransferObjectLock.LockAsync())
                _blindTransferObject = new TransferCallObject(call, consultCall);

            CallHub.UpdateCall(new CallUpdateInfo(consultCall.HostId, CallState.Transfering)
            {
                IsCallerOwner = true,
                Called = Device.CreateContact(new ContactInfo(destination.DialString)),
                Direction = CallDirection.Outgoing,
            }, UpdateCallAction.IgnoreIfNotExists);

            // Subscribes under the same SyncRoot that HandleTransferBlind locks while it reads the
            // call's state.
            lock (consultCall.SyncRoot)
                consultCall.Updated += (sender, e) => Task.Run(() => HandleTransferBlind((Call)sender, false));
        }

        /// <summary>
        /// Holds the call only if it is not already Held or HeldXfer, then marks it HeldXfer in the
        /// hub (a no-op if the hub does not know the call) before dialing the destination with no
        /// origin.
        /// </summary>
        public virtual async Task<Call> TransferConsult(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint)
        {
            //Make sure we held
            if (call.CallState != CallState.Held && call.CallState != CallState.HeldXfer)
                await Hold(call);

            //Set local state, this is soft and invisible
            CallHub.UpdateCall(new CallUpdateInfo(call.HostId, CallState.HeldXfer), UpdateCallAction.IgnoreIfNotExists);

            //Start call
            return await InnerMakeCallAsync(destination, dialingEndpoint);
        }

        /// <summary>
        /// Starts exactly like a consult transfer; the calls are joined later by Conference.
        /// </summary>
        public virtual async Task<Call> ConferenceStart(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint)
        {
            return await TransferConsult(call, destination, dialingEndpoint);
        }

        public abstract Task TransferComplete(Call heldcall, Call call);

        public virtual async Task TransferCancel(Call heldcall, Call call)
        {
            // A call with the same HostId as the held call counts as no separate consult call, so
            // the else branch runs.
            if(heldcall.HostId.Equals(call?.HostId))
                call = null;

            //If we have a regular consult call, we hang up that one, otherwise we hang up all active calls but the held one
            if (call != null)
            {
                await Hangup(call);

                // Fixed 1000 ms pause between the hangup and the unhold below; the other branch
                // waits 750 ms, and only if it hung something up.
                await Task.Delay(1000);
            }
            else
            {
                // Hangs up, concurrently, every call except held, held-for-transfer, parked and
                // ringing ones and the held call itself.
                var hangupTasks = Calls
                    .Where(f => f.CallState != CallState.Held &&
                                f.CallState != CallState.HeldXfer &&
                                f.CallState != CallState.Park &&
                                f.CallState != CallState.Ringing &&
                                !f.HostId.Equals(heldcall.HostId))
                    .Select(s => Hangup(s)).ToArray();

                await Task.WhenAll(hangupTasks);

                if (hangupTasks.Length > 0)
                    await Task.Delay(750);
            }

            // Calls InnerUnhold directly, skipping Unhold's step that holds other connected calls.
            await InnerUnhold(heldcall);
        }

        public abstract Task Conference(Call heldcall, Call call);

        public virtual Task StartVideo() => Task.CompletedTask;
        public virtual Task StopVideo() => Task.CompletedTask;

        public virtual Task RecordSuspend(Call call)
            => throw new NotImplementedException();
        public virtual Task RecordResume(Call call)
            => throw new NotImplementedException();

        public CallHub CallHub { get; }
        /// <summary>
        /// Reads and writes pass straight through to the CallHub, which owns the state.
        /// </summary>
        public HookState HookState
        {
            get => CallHub.HookState;
            set => CallHub.HookState = value;
        }
        public CallDirection DirectionState => CallHub.DirectionState;
        public Contact OtherParty => CallHub.OtherParty;

        public event EventHandler<CallEventArgs> CallCreated;
        public event EventHandler<CallEventArgs> CallRemoved;
        public bool IsDnd
        {
            get => CallHub.IsDnd;
            set => CallHub.IsDnd = value;
        }

        public virtual Task SetOutcome(string outcome, Call call = null) => Task.CompletedTask;

        public Call GetCallById(string id)
        {
            return CallHub.GetCallById(id);
        }

        #region Helper Methods
        /// <summary>
        /// Example: calls A and B are Connected and C is being answered; A and B are held in
        /// parallel, then a 750 ms pause follows. With no other connected call, no hold is issued
        /// and no pause taken.
        /// </summary>
        private async Task HoldConnectedCalls(Call call)
        {
            var holdTasks = Calls
                .Where(f => f.CallState == CallState.Connected && 
                            !f.HostId.Equals(call.HostId))
                .Select(s => Hold(s)).ToArray();

            await Task.WhenAll(holdTasks);

            if (holdTasks.Length > 0)
                await Task.Delay(750);
        }

        /// <summary>
        /// Returns early when no transfer is pending or the call is not the recorded consult call.
        /// Connected means complete; removal or any state other than Dialtone, Dialing or Ringback
        /// means failed. Connected also satisfies the failed test, but complete is checked first.
        /// Example: Dialing and then Ringback change nothing; Connected then calls
        /// TransferComplete(initial, consult).
        /// </summary>
        protected async Task HandleTransferBlind(Call call, bool isRemoved)
        {
            bool complete, failed;
            TransferCallObject obj = null;
            using (await _blindTransferObjectLock.LockAsync())
            {
                if (_blindTransferObject == null)
                    return;

                //We need to make sure that we don't allow the call to be shared cross threads at the point of evaluation
                lock (call.SyncRoot)
                {
                    if (call.HostId != _blindTransferObject.ConsultCall.HostId)
                        return;

                    complete = call.CallState == CallState.Connected;
                    failed = isRemoved ||
                             call.CallState != CallState.Dialtone &&
                             call.CallState != CallState.Dialing &&
                             call.CallState != CallState.Ringback;
                }

                // The record is taken and cleared under the lock, so only one update completes
                // or cancels the transfer.
                if (complete || failed)
                {
                    obj = _blindTransferObject;
                    _blindTransferObject = null;
                }
            }

            // TransferComplete and TransferCancel are awaited after the async lock is released, so
            // their slow operations do not hold up other updates.
            if (obj != null)
            {
                if (complete)
                    await TransferComplete(obj.InitialCall, obj.ConsultCall);
                else
                    await TransferCancel(obj.InitialCall, obj.ConsultCall);
            }
        }

        /// <summary>
        /// Lets subclasses raise Data with this feature as sender; nothing happens when there are
        /// no subscribers.
        /// </summary>
        protected void OnData(DataEventArgs args)
        {
            Data?.Invoke(this, args);
        }
        #endregion
    }
}
