/*
 * Plays custom ringing and call-waiting sounds on the default output device and can mute that
 * device while the phone is off hook, all driven by host events. Load reads a JSON configuration,
 * creates an event queue, subscribes to the host's Event and starts a background task. The handler
 * only queues events, and the task consumes them one by one, so the sound handles are touched only
 * on that task. Unload unsubscribes, cancels the task, disposes the queue and restores the SIP
 * ringing flag.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Utils;
using IXRIRIX.Domain.Models;

namespace Addin.CallSounds
{
    [AddinDescription("CallSoundsAddin", Description = AddinDescription)]
    public class CallSoundsAddin : AddinBase
    {
        /// <summary>
        /// Deserialized from the JSON passed to Load; a sound path is used only when it is
        /// non-empty and the file exists.
        /// </summary>
        public class Configuration
        {
            public bool MuteSpeaker { get; set; }
            public string CallWaitingSound { get; set; }
            public string OnRingingSound { get; set; }
        }

        private readonly IAddinHost _addinHost;
        private RunningTask _task;
        private const string AddinDescription = "Call mute";
        /// <summary>
        /// Created in Load; filled by the event handler and drained by the background task.
        /// </summary>
        private BlockingCollection<IXRIRIX.AddinHost.Models.EventModel> _events;

        public CallSoundsAddin(IAddinHost addinHost) : base(nameof(CallSoundsAddin), AddinDescription)
        {
            _addinHost = addinHost;
        }

        /// <summary>
        /// Any exception from adding, such as one thrown by a disposed collection, is swallowed so
        /// the host's event raising is not disrupted.
        /// </summary>
        private void AddinHostOnEvent(object sender, AddinHostEventEventArgs e)
        {
            try
            {
                _events.TryAdd(e.Event);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// The handles are passed by ref so the caller's locals keep them across events; a non-null
        /// handle means that sound is already playing and will not be loaded again. isWaiting
        /// implies isRinging, so it is checked first. For example, a second call ringing while one
        /// is connected stops the ringing sound and starts the waiting sound.
        /// </summary>
        static void DoPlaySound(ref ISound waitingSound, ref ISound ringingSound, Configuration cfg, bool isRinging, bool isWaiting)
        {
            if (isWaiting)
            {
                // Stop previous ringing sound (if one).
                ringingSound?.Stop();
                ringingSound = null;

                // Play new call waiting sound (if one).
                if (waitingSound == null && !cfg.CallWaitingSound.IsNullOrEmpty() &&
                    File.Exists(cfg.CallWaitingSound))
                {
                    try
                    {
                        // RenderDevice is queried anew here; with no default output device the
                        // handle stays null and loading is retried on the next calls event.
                        waitingSound = RenderDevice?.LoadSound(RawSound.FromFile(cfg.CallWaitingSound));
                        waitingSound?.Play(true);
                    }
                    catch (Exception e)
                    {
                        e.Exception(nameof(DoPlaySound));
                    }
                }
            }
            else if (isRinging)
            {
                // Stop previous waiting sound (if one).
                waitingSound?.Stop();
                waitingSound = null;

                // Play new ringing sound (if one).
                if (ringingSound == null && !cfg.OnRingingSound.IsNullOrEmpty() &&
                    File.Exists(cfg.OnRingingSound))
                {
                    try
                    {
                        ringingSound = RenderDevice?.LoadSound(RawSound.FromFile(cfg.OnRingingSound));
                        ringingSound?.Play(true);
                    }
                    catch (Exception e)
                    {
                        e.Exception(nameof(DoPlaySound));
                    }
                }
            }
            else
            {
                // Stop playing all.
                ringingSound?.Stop();
                ringingSound = null;

                waitingSound?.Stop();
                waitingSound = null;
            }
        }

        void DoMuteSpeaker(Configuration cfg)
        {
            // A null configuration or an on-hook state yields false, so going back on hook unmutes
            // the device.
            var muted = cfg is
            {
                MuteSpeaker: true
            } && _addinHost.HookState == HookState.OffHook;
            if (RenderDevice != null)
            {
                RenderDevice.IsMuted = muted;
            }
        }

        public override Task Load(string cfg)
        {
            Logger.Trace("cfg: " + cfg);
            // With no configuration nothing is subscribed and no task starts; Unload still works
            // because it uses null-conditional calls.
            if (cfg.IsNullOrEmpty())
            {
                return Task.CompletedTask;
            }

            var ccfg = cfg.DeserializeFromJson<Configuration>();

            // Only whether each option is set is recorded, never the file paths.
            var analyticsData = DictionaryUtils.CreateStringDictionary()
                .AddInline("CallWaitingSound", (!ccfg.CallWaitingSound.IsNullOrEmpty()).ToString())
                .AddInline("RingingSound", (!ccfg.OnRingingSound.IsNullOrEmpty()).ToString())
                .AddInline("MuteSpeaker", ccfg.MuteSpeaker.ToString());
            Analyst.Current.TrackEvent("Addin.CallSounds",analyticsData);
            
            _events = new BlockingCollection<IXRIRIX.AddinHost.Models.EventModel>();
            _addinHost.Event += AddinHostOnEvent;
            // The built-in SIP ringing sound is switched off only when the custom ringing file
            // exists when Load runs.
            UcEnvironment.SipDisableRingingSound = !ccfg.OnRingingSound.IsNullOrEmpty() &&
                                                   File.Exists(ccfg.OnRingingSound);
            _task = RunningTask.Start(ct =>
            {
                ISound waitingSound = null;
                ISound ringingSound = null;
                try
                {
                    // Blocks until an event arrives; cancelling the token ends the loop by
                    // throwing, which the catch below absorbs.
                    foreach (var evt in _events.GetConsumingEnumerable(ct))
                    {
                        if (evt.EventType == IXRIRIX.AddinHost.EventType.HookStateChanged)
                        {
                            DoMuteSpeaker(ccfg);
                        }
                        else if (evt.EventType == IXRIRIX.AddinHost.EventType.CallsChanged)
                        {
                            // The payload is cast directly on the assumption that calls events
                            // always carry this model.
                            var calls = (IXRIRIX.AddinHost.Models.CallsChangedEventModel.CallsChangedModel)evt.Payload;
                            var isRinging = calls.Calls.Any(a => a.CallState == CallState.Ringing);
                            // Waiting means a call is ringing while another is already connected.
                            var isWaiting =
                                isRinging && calls.Calls.Any(a => a.CallState == CallState.Connected);
                            DoPlaySound(ref waitingSound, ref ringingSound, ccfg, isRinging, isWaiting);
                        }
                    }
                }
                catch
                {
                    // ignored
                }
                finally
                {
                    // Stops whatever is still playing once the loop ends for any reason.
                    ringingSound?.Stop();
                    waitingSound?.Stop();
                }

                return Task.CompletedTask;
            });
            return Task.CompletedTask;
        }

        /// <summary>
        /// Evaluated on every access; yields null when no active output device is marked as
        /// default.
        /// </summary>
        static IAudioDevice RenderDevice => Platform.Current.GetCapability(PlatformCapabilityKind.Audio)
            .Cast<IAudioCapability>()?.EnumerateDevices(ActiveState.Active, AudioDeviceKind.Output)
            .FirstOrDefault(f => f.IsDefault);

        public override Task Unload()
        {
            _addinHost.Event -= AddinHostOnEvent;
            _task?.Cancel();
            _events?.Dispose();
            // Lets SIP use its own ringing sound again.
            UcEnvironment.SipDisableRingingSound = false;
            return Task.CompletedTask;
        }

        public override IAddinConfigControl CreateConfigControl()
        {
            return new ConfigControl(this);
        }
    }
}
