/*
 * Fills the audio and network settings fragment with the devices and interfaces the platform
 * reports, then copies the user's choices between that fragment and the application preferences.
 * OnAttachFragment has to run before LoadFrom or SaveTo, because both read or write the attached
 * Fragment. Microphone, ringer and headset choices go through the typed Preferences.Audio
 * properties. The network interface is kept as a string under the "Network.Interface" key in the
 * default preferences store.
 */
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration
{
    public class AudioDevicesCfgFragmentPresenter : FragmentPresenter<IAudioDevicesCfgFragment>, ICfgFragmentPresenter
    {
        public AudioDevicesCfgFragmentPresenter(IViewPresenter parent)
            :
            base(parent)
        {
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();

            // If the capability cast comes back null, the ?? fallback leaves devices as an empty
            // array, so the three lists below end up empty instead of throwing.
            var c = (IAudioCapability)Common.Platform.Platform.Current.GetCapability(PlatformCapabilityKind.Audio);
            var devices = c?.EnumerateDevices().ToArray() ?? Enumerable.Empty<IAudioDevice>().ToArray();

            // Headsets and ringers are both filtered to Output devices, but each list gets its own
            // view model instances. For example, two output devices give two headset entries and
            // two separate ringer entries that share no objects.
            AudioDeviceViewModel[] headsets = devices
                .Where(w => w.Kind == AudioDeviceKind.Output)
                .Select(s => new AudioDeviceViewModel(s)).ToArray();

            AudioDeviceViewModel[] mics = devices
                .Where(w => w.Kind == AudioDeviceKind.Input)
                .Select(s => new AudioDeviceViewModel(s)).ToArray();

            AudioDeviceViewModel[] ringers = devices
                .Where(w => w.Kind == AudioDeviceKind.Output)
                .Select(s => new AudioDeviceViewModel(s)).ToArray();

            base.Fragment.AvailableMicrophones = mics;
            base.Fragment.AvailableRingers = ringers;
            base.Fragment.AvailableHeadsets = headsets;

            var net = (INetworkCapability)Common.Platform.Platform.Current.GetCapability(PlatformCapabilityKind.Network);
            // The auto-detect entry always comes first, ahead of the enumerated interfaces. With
            // no network capability, the list holds only that one entry.
            var interfaces = new[] { NetworkInterfaceViewModel.CreateAutoDetect() }.ToList();
            interfaces.AddRange((net?.EnumerateNetworkInterfaces().Select(s => new NetworkInterfaceViewModel(s)) ?? Enumerable.Empty<NetworkInterfaceViewModel>()).ToArray());
            base.Fragment.AvailableNetworkInterfaces = interfaces.ToArray();
        }

        public Task LoadFrom(ConfigurationBlob cfg)
        {
            var p = Common.Preferences.Preferences.Default;

            base.Fragment.SelectedRingers = Common.Preferences.Preferences.Audio.Ringers;
            base.Fragment.SelectedHeadsets = Common.Preferences.Preferences.Audio.Headsets;
            base.Fragment.SelectedMicrophones = Common.Preferences.Preferences.Audio.Microphones;
            // When nothing is stored under the key, GetString's null is replaced by a fixed
            // default identifier string.
            base.Fragment.SelectedNetworkInterface = p.GetString("Network.Interface") ?? "{00000000-0000-0000-0000-000000000000}";

            return Task.CompletedTask;
        }

        public Task SaveTo(ConfigurationBlob cfg)
        {
            Common.Preferences.Preferences.Audio.Headsets = base.Fragment.SelectedHeadsets;
            Common.Preferences.Preferences.Audio.Ringers = base.Fragment.SelectedRingers;
            Common.Preferences.Preferences.Audio.Microphones = base.Fragment.SelectedMicrophones;

            var p = Common.Preferences.Preferences.Default;
            p.SetString("Network.Interface", base.Fragment.SelectedNetworkInterface);

            return Task.CompletedTask;
        }
    }
}
