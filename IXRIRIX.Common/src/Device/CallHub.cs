using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.EventArgs;

namespace IXRIRIX.Common.Device
{
    // The calls of one telephony feature, keyed by the device's host id; derives the hook state from them.
    public class CallHub
    {
        private readonly ITelephonyFeature _parent;
        private readonly List<Call> _calls = new List<Call>();
        private HookState _hookState = HookState.Unknown;
        private bool _isDnd;

        // ownerId names whose calls these are when they are not the device owner's (a monitored peer's).
        public CallHub(ITelephonyFeature parent, string ownerId = null)
        {
            _parent = parent;
            OwnerId = ownerId;
        }

        public string OwnerId { get; }

        public event EventHandler<CallEventArgs> CallCreated;
        public event EventHandler<CallEventArgs> CallRemoved;
        public event EventHandler<HookStateChangedEventArgs> HookStateChanged;
        public event EventHandler<DndChangedEventArgs> DndChanged;

        public Call[] Calls
        {
            get
            {
                lock (_calls) return _calls.ToArray();
            }
        }

        public CallDirection DirectionState { get; private set; }
        public Contact OtherParty { get; private set; }

        public HookState HookState
        {
            get => _hookState;
            set
            {
                var old = _hookState;
                if (old == value) return;
                _hookState = value;
                HookStateChanged?.Invoke(this, new HookStateChangedEventArgs(old, value));
            }
        }

        public bool IsDnd
        {
            get => _isDnd;
            set
            {
                var old = _isDnd;
                if (old == value) return;
                _isDnd = value;
                DndChanged?.Invoke(this, new DndChangedEventArgs(old, value));
            }
        }

        public Call GetCallById(string hostId)
        {
            lock (_calls) return _calls.FirstOrDefault(c => c.HostId == hostId);
        }

        // Creates the call when it is new (unless IgnoreIfNotExists), else applies the update (unless IgnoreIfExists).
        // Returns the call, or null when the update was dropped.
        public Call UpdateCall(CallUpdateInfo info, UpdateCallAction action = UpdateCallAction.AddIfNotExists)
        {
            Call call;
            bool created = false;
            Misc.UpdateResult result = null;
            lock (_calls)
            {
                call = _calls.FirstOrDefault(c => c.HostId == info.HostId);
                if (call == null)
                {
                    if (action == UpdateCallAction.IgnoreIfNotExists) return null;
                    call = _parent.CreateCall(info);
                    _calls.Add(call);
                    created = true;
                }
                else
                {
                    if (action == UpdateCallAction.IgnoreIfExists) return call;
                    lock (call.SyncRoot) result = call.Update(info);
                }
            }
            if (created) CallCreated?.Invoke(this, new CallEventArgs(call));
            else call.RaiseUpdated(result);
            RecalculateHookState();
            return call;
        }

        // With disconnect the call is first updated to Disconnected, so its history ends with that state.
        public Call RemoveCallByHostId(string hostId, bool disconnect = false)
        {
            Call call;
            lock (_calls)
            {
                call = _calls.FirstOrDefault(c => c.HostId == hostId);
                if (call == null) return null;
            }
            if (disconnect && call.CallState != CallState.Disconnected)
            {
                Misc.UpdateResult result;
                lock (call.SyncRoot) result = call.Update(new CallUpdateInfo(hostId, CallState.Disconnected));
                call.RaiseUpdated(result);
            }
            lock (_calls) _calls.Remove(call);
            CallRemoved?.Invoke(this, new CallEventArgs(call));
            RecalculateHookState();
            return call;
        }

        public void RemoveCallsExcept(IEnumerable<string> hostIds)
        {
            var keep = new HashSet<string>(hostIds ?? Enumerable.Empty<string>());
            foreach (var call in Calls.Where(c => !keep.Contains(c.HostId)))
                RemoveCallByHostId(call.HostId);
        }

        public void ClearCalls() => RemoveCallsExcept(null);

        private void RecalculateHookState()
        {
            var calls = Calls;
            // Without calls a state the device set itself (Offline, DoNotDisturb...) is kept.
            if (calls.Length == 0 && HookState != HookState.Ringing && HookState != HookState.OffHook && HookState != HookState.Held)
            {
                DirectionState = CallDirection.None;
                OtherParty = null;
                return;
            }
            var r = TelephonyDeviceUtils.CalculateHookState(HookState, calls);
            DirectionState = r.DirectionState;
            OtherParty = r.OtherParty;
            HookState = r.HookState;
        }
    }
}
