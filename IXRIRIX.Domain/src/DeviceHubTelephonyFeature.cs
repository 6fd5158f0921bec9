using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.EventArgs;

namespace IXRIRIX.Domain
{
    // Telephony over every device of the hub: calls are gathered, and each call is driven by its own device.
    public sealed class DeviceHubTelephonyFeature : ITelephonyFeature
    {
        private readonly DeviceHub _hub;
        private readonly List<ITelephonyFeature> _features = new List<ITelephonyFeature>();
        private HookState _hookState;

        public DeviceHubTelephonyFeature(DeviceHub hub)
        {
            _hub = hub;
        }

        public IDevice Device => _hub;
        public CallHub CallHub => null;

        private ITelephonyFeature[] Features
        {
            get
            {
                lock (_features) return _features.ToArray();
            }
        }

        private ITelephonyFeature Main => _hub.PreferredDialingEndpointOrDefault?.Parent ?? Features.FirstOrDefault(f => f.Device.IsReady) ?? Features.FirstOrDefault();

        public event EventHandler<DataEventArgs> Data;
        public event EventHandler<DndChangedEventArgs> DndChanged;
        public event EventHandler<HookStateChangedEventArgs> HookStateChanged;
        public event EventHandler<CallEventArgs> CallCreated;
        public event EventHandler<CallEventArgs> CallRemoved;

        internal void Attach(ITelephonyFeature f)
        {
            if (f == null) return;
            lock (_features) _features.Add(f);
            f.CallCreated += OnCallCreated;
            f.CallRemoved += OnCallRemoved;
            f.HookStateChanged += OnHookStateChanged;
            f.DndChanged += OnDndChanged;
            f.Data += OnData;
            foreach (var c in f.Calls ?? new Call[0]) CallCreated?.Invoke(f, new CallEventArgs(c));
            UpdateHookState();
        }

        internal void Detach(ITelephonyFeature f)
        {
            if (f == null) return;
            lock (_features) _features.Remove(f);
            f.CallCreated -= OnCallCreated;
            f.CallRemoved -= OnCallRemoved;
            f.HookStateChanged -= OnHookStateChanged;
            f.DndChanged -= OnDndChanged;
            f.Data -= OnData;
            foreach (var c in f.Calls ?? new Call[0]) CallRemoved?.Invoke(f, new CallEventArgs(c));
            UpdateHookState();
        }

        private void OnCallCreated(object sender, CallEventArgs e) => CallCreated?.Invoke(sender, e);
        private void OnCallRemoved(object sender, CallEventArgs e) => CallRemoved?.Invoke(sender, e);
        private void OnData(object sender, DataEventArgs e) => Data?.Invoke(sender, e);
        private void OnHookStateChanged(object sender, HookStateChangedEventArgs e) => UpdateHookState();

        private void OnDndChanged(object sender, DndChangedEventArgs e)
        {
            var now = IsDnd;
            DndChanged?.Invoke(this, new DndChangedEventArgs(!now, now));
        }

        private static int HookPriority(HookState s)
        {
            switch (s)
            {
                case HookState.Ringing: return 6;
                case HookState.OffHook:
                case HookState.InCall:
                case HookState.Busy:
                case HookState.Conference: return 5;
                case HookState.Held: return 4;
                case HookState.DoNotDisturb: return 3;
                case HookState.OnHook:
                case HookState.NoCalls: return 2;
                case HookState.Unknown: return 0;
                default: return 1;
            }
        }

        // The hub's hook state is the most active state among its devices.
        private void UpdateHookState()
        {
            var states = Features.Select(s => s.HookState).ToArray();
            var state = states.Any() ? states.OrderByDescending(HookPriority).First() : HookState.Unknown;
            var old = _hookState;
            if (old == state) return;
            _hookState = state;
            HookStateChanged?.Invoke(this, new HookStateChangedEventArgs(old, state));
        }

        public Call[] Calls => Features.Where(w => w.Calls != null).SelectMany(s => s.Calls).ToArray();
        public DialingEndpoint[] DialingEndpoints => _hub.AllDialingEndpoints;

        public HookState HookState
        {
            get => _hookState;
            set
            {
                foreach (var f in Features) f.HookState = value;
            }
        }

        public CallDirection DirectionState => Main?.DirectionState ?? CallDirection.None;
        public Contact OtherParty => Main?.OtherParty;

        public bool IsDnd
        {
            get => Features.Any(a => a.IsDnd);
            set
            {
                foreach (var f in Features) f.IsDnd = value;
            }
        }

        public Call CreateCall(CallUpdateInfo info) => throw new NotSupportedException("Calls are created by the devices");

        public Call GetCallById(string id) => Features.Select(s => s.GetCallById(id)).FirstOrDefault(f => f != null);

        private ITelephonyFeature For(DialingEndpoint ep) => ep?.Parent ?? Main ?? throw new InvalidOperationException("No telephony device is loaded");

        public Task<Call> MakeCall(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null) => For(dialingEndpoint).MakeCall(destination, dialingEndpoint, origin);
        public Task<Call> FeatureCall(PreparedNumber destination, DialingEndpoint dialingEndpoint) => For(dialingEndpoint).FeatureCall(destination, dialingEndpoint);
        public Task<Call> PickupCall(PreparedNumber destination, DialingEndpoint dialingEndpoint) => For(dialingEndpoint).PickupCall(destination, dialingEndpoint);
        public Task Answer(Call call, DialingEndpoint dialingEndpoint) => call.Parent.Answer(call, dialingEndpoint);
        public Task Hangup(Call call) => call.Parent.Hangup(call);
        public Task SetPreferredEndpoint(DialingEndpoint e = null) => _hub.UpdatePreferedDialingEndpoint(e);
        public Task Mute(Call call) => call.Parent.Mute(call);
        public Task Unmute(Call call) => call.Parent.Unmute(call);
        public Task Hold(Call call) => call.Parent.Hold(call);
        public Task Unhold(Call call) => call.Parent.Unhold(call);
        public Task SendDigits(Call call, string digits) => call == null ? Task.CompletedTask : call.Parent.SendDigits(call, digits);
        public Task Deflect(Call call, PreparedNumber destination) => call.Parent.Deflect(call, destination);
        public Task TransferBlind(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint) => call.Parent.TransferBlind(call, destination, dialingEndpoint);
        public Task<Call> TransferConsult(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint) => call.Parent.TransferConsult(call, destination, dialingEndpoint);
        public Task<Call> ConferenceStart(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint) => call.Parent.ConferenceStart(call, destination, dialingEndpoint);
        public Task TransferComplete(Call heldcall, Call call) => heldcall.Parent.TransferComplete(heldcall, call);
        public Task TransferCancel(Call heldcall, Call call) => heldcall.Parent.TransferCancel(heldcall, call);
        public Task Conference(Call heldcall, Call call) => heldcall.Parent.Conference(heldcall, call);
        public Task StartVideo() => Task.WhenAll(Features.Select(s => s.StartVideo()));
        public Task StopVideo() => Task.WhenAll(Features.Select(s => s.StopVideo()));
        public Task RecordSuspend(Call call) => call.Parent.RecordSuspend(call);
        public Task RecordResume(Call call) => call.Parent.RecordResume(call);
        public Task SetOutcome(string outcome, Call call = null) => call != null ? call.Parent.SetOutcome(outcome, call) : Task.WhenAll(Features.Select(s => s.SetOutcome(outcome)));
    }
}
