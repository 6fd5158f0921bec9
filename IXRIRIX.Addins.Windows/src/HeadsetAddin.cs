/*
 * Drives the lights of a HID headset from the host's call list and turns the headset's buttons
 * into call and microphone actions. Load reads a JSON configuration and, only when Enabled is
 * true, subscribes to host events and creates and initialises the HidHeadset on the UI context. An
 * empty configuration leaves the addin inactive. Host events carrying a CallsChangedModel are
 * moved onto the UI context and mapped to ring and off-hook lights, while button events become
 * host call actions or mute changes on the default capture device. Unload reverses the
 * subscriptions and disconnects the headset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using IXRIRIX.Addins.Windows.Controls;
using IXRIRIX.Addins.Windows.Hid;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Utils;
using IXRIRIX.Common.Windows.Native.Hooks;
using IXRIRIX.Common.Windows.Misc;
using IXRIRIX.AddinHost;
using static IXRIRIX.AddinHost.Models.CallsChangedEventModel;
using IXRIRIX.Domain.Constants;
using IXRIRIX.Domain.Models;
using IXRIRIX.Common.Windows.Native;
using Newtonsoft.Json;
using Microsoft.Win32;
using System.Timers;

namespace IXRIRIX.Addins.Windows
{
    [AddinDescription("HeadsetAddin", Description = AddinDescription)]
    public class HeadsetAddin : AddinBase
    {
        private readonly IAddinHost _addinHost;
        private const string AddinDescription = "Headset call control";

        /// <summary>
        /// Audio capability read once at construction; Load and Unload attach and detach the
        /// device-enumeration handler through it, and both skip that step when it is null.
        /// </summary>
        private readonly IAudioCapability? _audioCap;
        /// <summary>
        /// Assigned only inside the UI-context callback in Load and cleared in Unload; every other
        /// use checks for null, so handlers do nothing while the addin is disabled or unloaded.
        /// </summary>
        private HidHeadset device;

        public HeadsetAddin(IAddinHost addinHost) : base(nameof(HeadsetAddin), AddinDescription)
        {
            _addinHost = addinHost;

            _audioCap = (IAudioCapability)Platform.Current.GetCapability(PlatformCapabilityKind.Audio);
        }

        /// <summary>
        /// Looks the audio capability up again on every read and returns the active input device
        /// flagged as default, or null when there is no audio capability or no such device.
        /// </summary>
        private static IAudioDevice? CaptureDevice
        {
            get
            {
                var capability =
                    Platform.Current.GetCapability(PlatformCapabilityKind
                        .Audio).Cast<IAudioCapability>();
                if (capability == null)
                {
                    return null;
                }

                return capability
                    .EnumerateDevices(ActiveState.Active, AudioDeviceKind.Input)
                    .FirstOrDefault(f => f.IsDefault);
            }
        }

        public override Task Load(string cfg)
        {
            // A null or empty configuration string leaves the addin fully inactive: no audio
            // handler, no host subscription and no headset.
            if (cfg.IsNullOrEmpty())
            {
                return Task.CompletedTask;
            }

            if (_audioCap != null)
            {
                // The enumeration handler is attached even when Enabled turns out false; it then
                // does nothing because device stays null.
                _audioCap.ConfigurationChanged += CapOnConfigurationChanged;
            }

            Configuration config = Newtonsoft.Json.JsonConvert.DeserializeObject<Configuration>(cfg);

            // Disabled by default
            if (config.Enabled == true)
            {
                // Analytics records the Enabled flag; given the check above, the value sent is
                // always True.
                IDictionary<string, string> dets = ((IDictionary<string, string>)DictionaryUtils.CreateStringDictionary()).AddInline
                    ("Enabled", config.Enabled.ToString());

                Analyst.Current.TrackEvent("HID", dets);

                // Host subscription, headset creation and the button handler are all set up on the
                // UI context, the same context Unload uses to tear them down.
                UiContext.Execute(() =>
                {
                    _addinHost.Event += AddinHostOnEvent;

                    device = new HidHeadset();
                    device.Initialise();

                    // Handle events
                    device.HeadsetControl += Device_HeadsetControlEvent;
                });

            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only Enumeration changes matter: when the device list changes and the headset object
        /// exists but is not connected, Initialise runs again so a headset that appears later can
        /// be picked up.
        /// </summary>
        private void CapOnConfigurationChanged(object sender, Common.EventArgs.AudioConfigurationChangedEventArgs e)
        {
            if (e.ChangeKind == AudioConfigurationChangeKind.Enumeration)
            {
                if (device != null && !device.IsConnected)
                {
                    Logger.Debug("CapOnConfigurationChanged - re-enumerating hid devices");
                    device.Initialise();
                }
            }
        }

        /// <summary>
        /// Host events whose payload is not a CallsChangedModel are ignored.
        /// </summary>
        private void AddinHostOnEvent(object sender, AddinHostEventEventArgs e)
        {
            var comp = e.Event.Payload;
            if (comp is CallsChangedModel payload)
            {
                UiContext.Execute(() => { HandleCallsChanged(payload); });
            }
        }

        /// <summary>
        /// Walks the whole snapshot in order, so a later call can overwrite the lights set by an
        /// earlier one. For example, [Ringing, Connected] turns ring on and then sets off-hook on
        /// with ring off, while [Disconnected, Ringing] turns both lights off and then ring on. An
        /// empty snapshot changes nothing. Exceptions are logged, not rethrown.
        /// </summary>
        private void HandleCallsChanged(CallsChangedModel callsChanged)
        {
            try
            {
                var anyActive = false;
                foreach (var call in callsChanged.Calls)
                {

                    // Each call in the snapshot updates the lights in turn. An idle call only
                    // switches off the lights when no earlier call in the snapshot was ringing or
                    // active.
                    switch (call.CallState)
                    {

                        case CallState.Held:
                        case CallState.HeldXfer:
                        case CallState.Dialtone:

                            // Held, held-transfer and dialtone calls neither change the lights nor
                            // count as active.
                            continue;

                        // Ringing                    
                        case CallState.Ringing:
                        case CallState.Dialback:

                            anyActive = true;
                            device?.SetRing(true);

                            continue;

                        case CallState.Dialing:
                        case CallState.Conferenced:

                            anyActive = true;
                            device?.SetOffHook(true);

                            continue;

                        case CallState.Connected:

                            anyActive = true;
                            device?.SetOffhookRing(true, false);

                            continue;

                        case CallState.Disconnected:
                        case CallState.None:
                            // Only Disconnected and Idle fall through to the shared code after the
                            // switch, which turns off both the hook and ring lights unless an
                            // earlier call is ringing or active.
                            break;

                        default:
                            // Any other state is skipped the same way as the held states.
                            continue;
                    }

                    if (!anyActive)
                    {
                        device?.SetOffhookRing(false, false);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        /// <summary>
        /// RejectCall and MakeCall run directly on the thread that raised the event, while answer,
        /// mute, unmute and hangup are queued on the UI context without waiting. Control types not
        /// listed are ignored.
        /// </summary>
        private void Device_HeadsetControlEvent(HeadsetControlTypes ControlType)
        {
            switch (ControlType)
            {
                case HeadsetControlTypes.RejectCall:
                    OnRejectCall();
                    break;
                case HeadsetControlTypes.MakeCall:
                    OnMakeCall();
                    break;
                case HeadsetControlTypes.AnswerCall:
                    DoActionAsync(OnAnswer);
                    break;
                case HeadsetControlTypes.Mute:
                    DoActionAsync(OnMute);
                    break;
                case HeadsetControlTypes.UnMute:
                    DoActionAsync(OnUnMute);
                    break;
                case HeadsetControlTypes.HangupCall:
                    DoActionAsync(OnHangup);
                    break;
            }
        }

        /// <summary>
        /// Detaches the audio handler at once, then removes the host subscription and disconnects
        /// and drops the headset on the UI context. It also works when Load never created a
        /// headset, because device is checked for null.
        /// </summary>
        public override Task Unload()
        {
            if (_audioCap != null)
            {
                _audioCap.ConfigurationChanged -= CapOnConfigurationChanged;
            }

            UiContext.Execute(() =>
            {
                _addinHost.Event -= AddinHostOnEvent;
                if (device != null)
                {
                    device.HeadsetControl -= Device_HeadsetControlEvent;
                    device.Disconnect();
                    device = null;
                }
            });
            return Task.CompletedTask;
        }

        public override IAddinConfigControl CreateConfigControl()
        {
            return new HeadsetConfigControl(this);
        }

        /// <summary>
        /// Queues the action on the UI context without blocking the caller; the returned task is
        /// not awaited here.
        /// </summary>
        private void DoActionAsync(Action a)
        {
            UiContext.ExecuteUiNonblockingAsync(() =>
            {
                a();
                return Task.FromResult(true);
            });
        }

        private void OnMakeCall()
        {
            Logger.Trace();
            // Asks the host to start a call with an empty number string.
            _addinHost.MakeCall("", false);
        }

        private void OnRejectCall()
        {
            Logger.Trace();
        }

        private void OnHangup()
        {
            Logger.Trace();
            _addinHost.HangupFirstCall();
        }

        private void OnAnswer()
        {
            Logger.Trace();
            _addinHost.AnswerRingingCall();
        }

        /// <summary>
        /// Mutes the default capture device only when one exists and is not already muted.
        /// </summary>
        private void OnMute()
        {
            if (CaptureDevice != null)
            {
                if (!CaptureDevice.IsMuted)
                {
                    CaptureDevice.IsMuted = true;
                }
            }
        }

        /// <summary>
        /// Unmutes the default capture device only when one exists and is currently muted.
        /// </summary>
        private void OnUnMute()
        {
            if (CaptureDevice != null)
            {
                if (CaptureDevice.IsMuted)
                {
                    CaptureDevice.IsMuted = false;

                }
            }
        }

        /// <summary>
        /// Deserialised from the Load string; when the JSON omits Enabled it stays false, so the
        /// headset code is skipped.
        /// </summary>
        public class Configuration
        {
            public bool Enabled { get; set; }
        }
    }
}
