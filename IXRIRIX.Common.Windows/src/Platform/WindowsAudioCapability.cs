using System;
using System.Collections.Generic;
using System.Linq;
using CoreAudio;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Platform;

namespace IXRIRIX.Common.Windows.Platform
{
    // The machine's sound endpoints (Core Audio) as the program's audio capability; a device plugged in is told as DeviceAdded.
    public class WindowsAudioCapability : IAudioCapability
    {
        public static WindowsAudioCapability Default { get; } = new WindowsAudioCapability();

        public event EventHandler<AudioConfigurationChangedEventArgs> ConfigurationChanged;

        private WindowsAudioCapability()
        {
            Endpoints.Added += id => ConfigurationChanged?.Invoke(this, new AudioConfigurationChangedEventArgs(id, AudioConfigurationChangeKind.DeviceAdded));
        }

        public IEnumerable<IAudioDevice> EnumerateDevices(ActiveState state = ActiveState.Active, AudioDeviceKind? kind = null)
        {
            lock (Endpoints.All)
                return Endpoints.All.Where(w => w.Active).Select(s => new WindowsAudioDevice(s)).Where(w => kind == null || w.Kind == kind).ToArray();
        }

        // Windows has no standard call sounds of its own: the branding's are used.
        public RawSound GetStandardSound(Sounds sound) => null;
    }
}
