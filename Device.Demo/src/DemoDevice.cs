/*
 * Puts together a simulated phone device from three features: telephony, peers and call history.
 * Loading sets up the owner contacts, fills the peer list, marks the device ready, starts a
 * two-second timer and opens a PhoneForm on the UI context. From then on, each timer tick gives
 * every monitored peer a random hook state. Unloading stops the timer and closes the form.
 * IsOnline maps a boolean onto the telephony hook state and clears calls when the device goes
 * offline.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;
using IXRIRIX.Common;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Device.Features;

namespace Device.Demo
{
    [DeviceDescription("Demo device", Author = "Ivan Petrov", DeviceType = Type)]
    public class DemoDevice : DeviceBase, IDisposable
    {
        public const DeviceType Type = DeviceType.Demo;
        private readonly DemoTelephonyFeature _telephonyFeature;
        private readonly DemoPeerFeature _peerFeature;
        private readonly DemoCallHistoryFeature _callHistoryFeature;

        private PhoneForm Form { get; set; }
        /// <summary>
        /// Ticks every 2000 ms and repeats. It is enabled only between InnerLoad and InnerUnload,
        /// and it drives OnTimerElapsed.
        /// </summary>
        private readonly Timer _timer = new Timer() { Interval = 2000, AutoReset = true };

        public DemoDevice() : base(Type)
        {
            // Telephony is created first because DemoCallHistoryFeature's constructor reaches it
            // through this device to subscribe to CallRemoved.
            _telephonyFeature = new DemoTelephonyFeature(this);
            _peerFeature = new DemoPeerFeature(this);
            _callHistoryFeature = new DemoCallHistoryFeature(this);
            
            _timer.Elapsed += OnTimerElapsed;
        }

        /// <summary>
        /// Holds only the states a random tick may assign, so the timer never shows a peer as
        /// Offline.
        /// </summary>
        private static readonly HookState[] PossiblePeersHookStates =
        {
            HookState.OnHook,
            HookState.Busy,
            HookState.DoNotDisturb
        };

        public bool IsOnline
        {
            get => _telephonyFeature.HookState != HookState.Offline;
            // Setting true moves the hook state to OnHook. Setting false moves it to Offline and
            // also clears every call in the hub, so no call survives going offline.
            set
            {
                _telephonyFeature.HookState = value ? HookState.OnHook : HookState.Offline;
                
                if (!value)
                    _telephonyFeature.CallHub.ClearCalls();
            }
        }

        public IDevice Device => this;
        public Call SimulateIncomingCall(string fromTel)
        {
            return _telephonyFeature.SimulateIncomingCall(fromTel);
        }

        public Call SimulateMeeting(string fromTel)
        {
            return _telephonyFeature.SimulateMeeting(fromTel);
        }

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
                default:
                    // Any feature type other than Telephony, Peer or CallHistory is unsupported
                    // and yields null.
                    return null;
            }
        }

        protected override Task KeepAliveProc(KeepAliveState arg)
        {
            throw new TerminateKeepAliveException("No keep alive");
        }

        protected override async Task<object> InnerLoad(DeviceLoadInfo cfg)
        {
            var info = new DemoStartupInfo();
            info.LoadFrom(cfg);

            // Missing telephone numbers fall back to defaults. For example, a null InternalTel
            // gives an internal owner contact "2222", and a null ExternalTel gives "+44". Both
            // contacts use the owner name.
            OwnerContactInt = CreateContact(new ContactInfo(info.OwnerInternalTel ?? "2222", info.OwnerName));
            OwnerContactExt = CreateContact(new ContactInfo(info.OwnerExternalTel ?? "+44", info.OwnerName));

            // Peers are filled before ReadyState is called, so the peer list is already in place
            // when the device reports ready.
            await _peerFeature.PopulatePeers();

            ReadyState(true, HookState.OnHook);

            _timer.Enabled = true;

            // The form is built and shown on the UI context, not on the loading thread.
            UiContext.Execute(() =>
            {
                Form = new PhoneForm(this);
                Form.Show();
            });
            

            return Task.FromResult(new object());
        }

        protected override Task InnerUnload(bool reset)
        {
            _timer.Enabled = false;
            
            // BeginInvoke queues Close on the form's own thread and passes the form as the
            // argument. The null-conditional skips this if the form was never created.
            Form?.BeginInvoke((Action<PhoneForm>)(f => f?.Close()), Form);
            
            return Task.CompletedTask;
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Each tick picks an index from 0 up to the array length and writes the chosen state
            // under the "HookState" key.
            foreach(var peer in _peerFeature.GetMonitoredPeers(false))
                peer.Info.UpdateFrom(new Dictionary<string, object>
                {
                    {"HookState", PossiblePeersHookStates[AlwaysRandom.Next(0, PossiblePeersHookStates.Length)] }
                });
        }

        /// <summary>
        /// Builds the call host ids used by the telephony feature from the local clock, to the
        /// second.
        /// </summary>
        internal static string NewId()
        {
            return DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ssZ");
        }

        /// <summary>
        /// Disposes the timer, the peer feature and the form.
        /// </summary>
        public void Dispose()
        {
            _timer?.Dispose();
            _peerFeature?.Dispose();
            Form?.Dispose();
        }
    }
}
