/*
 * Watches the platform audio capability for configuration changes. When a device is added and at
 * least one SIP device exists, it asks the user whether to put the new output or input device at
 * the head of the preferred headset or microphone list. Load subscribes the handler and Unload
 * removes it. Each event is moved onto the thread pool, and an async lock makes reloads run one
 * after another. A device the user rejects is recorded in an ignore list so it is not offered
 * again.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Nito.AsyncEx;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Preferences;
using static IXRIRIX.Common.Preferences.Preferences.Audio;
using IXRIRIX.Common.Platform;
using IXRIRIX.Domain.Models;
using AudioConfigurationChangedEventArgs = IXRIRIX.Common.EventArgs.AudioConfigurationChangedEventArgs;
using PlatformBase = IXRIRIX.Common.Platform.Platform;

namespace Addin.AudioConfiguration
{
    [AddinDescription(AddinId, Description = AddinDescription)]
    public class AudioConfigurationAddin : AddinBase
    {
        private readonly IAddinHost _addinHost;
        private readonly IXRIRIX.Common.Platform.IAudioCapability _audioCap;
        private const string AddinId = "AudioConfigurationAddin";
        private const string AddinDescription = "Audio configuration addin";
        /// <summary>
        /// Serializes ReloadAudio, so an event that arrives while a question dialog is open waits
        /// until that reload has finished.
        /// </summary>
        private readonly AsyncLock _overlappedLock = new AsyncLock();

        public AudioConfigurationAddin(IAddinHost addinHost) : base(AddinId, AddinDescription)
        {
            _addinHost = addinHost;
            // If the platform supplies no audio capability, _audioCap stays null, and Load and
            // Unload then skip the event subscription.
            _audioCap = (IXRIRIX.Common.Platform.IAudioCapability)(PlatformBase.Current.GetCapability(PlatformCapabilityKind.Audio));
        }

        public override Task Load(string cfg)
        {
            if (_audioCap != null)
            {
                _audioCap.ConfigurationChanged += CapOnConfigurationChanged;
            }
            return Task.CompletedTask;
        }

        public override Task Unload()
        {
            if (_audioCap != null)
            {
                _audioCap.ConfigurationChanged -= CapOnConfigurationChanged;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// A device qualifies only if it is active, of the given kind, matches addedDeviceId and is
        /// not already in the preference list. These id comparisons ignore case. An empty or null
        /// preference list ends the method before any device is looked up.
        /// </summary>
        private async Task HandleDeviceAttached(AudioDeviceKind audioDeviceKind, Func<PrefAudioDeviceInfo[]> getter, 
            Action<PrefAudioDeviceInfo[]> setter, string ignorePrefKey, string addedDeviceId)
        {
            var prefDevices = getter.Invoke().ToListWithNullCheck();
            if (!prefDevices.Any())
            {
                Logger.Info("No audio devices configured. Audio configuration won't be changed");
                return;
            }
            var ids = prefDevices.Select(s => s.Id).ToSet(StringComparer.OrdinalIgnoreCase);
            var newDevice = _audioCap.EnumerateDevices(ActiveState.Active, audioDeviceKind).
                FirstOrDefault(f => !ids.Contains(f.EquipmentId) && f.EquipmentId.Equals(addedDeviceId, StringComparison.OrdinalIgnoreCase));
            if (newDevice == null)
            {
                Logger.Info("No new devices found. Audio configuration won't be changed");
                return;
            }
            var ignoredPrefDevices = Preferences.Default.GetString(ignorePrefKey).ToStringArray().ToSet();
            if (ignoredPrefDevices.Contains(newDevice.EquipmentId))
            {
                Logger.Info("The device has been ignored already. Audio configuration won't be changed");
                return;
            }
            var result = await PlatformBase.Current.ShowQuestionDialog(
                (string)(TranslatedString)"New audio device",
                (string)new TranslatedString("New audio device attached: <1>. Do you want to use it?", newDevice.Name),
                DialogStyle.YesNo);
            if (result == DialogResult.Yes)
            {
                Logger.Info("Added audio device: " + newDevice.Name + " (" + newDevice.EquipmentId + ")");
                // Index 0 makes the new device the first choice, so a list [A, B] becomes [New, A,
                // B] before the whole array is written back through the setter.
                prefDevices.Insert(0, new PrefAudioDeviceInfo { Id = newDevice.EquipmentId, Name = newDevice.Name });
                setter.Invoke(prefDevices.ToArray());
                return;
            }
            Logger.Info("User rejected adding the device. Audio configuration won't be changed");
            // The preference is rewritten only when Add reports that the id was not already in the
            // ignore set.
            if (ignoredPrefDevices.Add(newDevice.EquipmentId))
            {
                Preferences.Default.SetString(ignorePrefKey, ignoredPrefDevices.ToStringArray());
            }
        }

        private async Task ReloadAudio(string addedDeviceId = null)
        {
            Logger.Trace();
            using (await _overlappedLock.LockAsync())
            {
                // Nothing is offered unless the host has at least one SIP device. A null device
                // list counts as none.
                if (!_addinHost.Devices.ToEnumerableWithNullCheck().Any(a => a.DeviceType == DeviceType.Sip))
                {
                    Logger.Warning("No SIP devices found. Audio configuration won't be changed");
                    return;
                }
                // Only DeviceAdded events pass an id, as the handler below shows. Removals and
                // other changes arrive here as null and stop.
                if (string.IsNullOrEmpty(addedDeviceId))
                {
                    Logger.Debug("Device is removed or etc. Audio configuration won't be changed");
                    return;
                }
                // The same id is checked against outputs and then inputs, each with its own ignore
                // key. A device that is both can therefore raise two prompts in turn.
                await HandleDeviceAttached(AudioDeviceKind.Output, () => Preferences.Audio.Headsets, 
                    set => Preferences.Audio.Headsets = set, "Audio.IgnoredHeadsets", addedDeviceId);
                await HandleDeviceAttached(AudioDeviceKind.Input, () => Preferences.Audio.Microphones, 
                    set => Preferences.Audio.Microphones = set, "Audio.IgnoredMicrophones", addedDeviceId);
            }
        }

        private void CapOnConfigurationChanged(object sender, AudioConfigurationChangedEventArgs e)
        {
            // Task.Run returns at once, so the event raiser is not held up by the dialog or by
            // waiting on the lock.
            Task.Run(() => ReloadAudio(e.ChangeKind == AudioConfigurationChangeKind.DeviceAdded ? e.DeviceId : null));
        }
    }
}
