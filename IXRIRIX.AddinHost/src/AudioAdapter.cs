using System;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Preferences;

namespace IXRIRIX.AddinHost
{
    // Loads sounds on the output device the user chose in the audio preferences.
    public class AudioAdapter
    {
        public ISound LoadSound(AudioDeviceType type, RawSound sound)
        {
            var audio = (IAudioCapability)Platform.Current.GetCapability(PlatformCapabilityKind.Audio);
            var outputs = audio?.EnumerateDevices(ActiveState.Active, AudioDeviceKind.Output).ToArray() ?? new IAudioDevice[0];
            // Telephony sounds go to the first preferred headset that is present, else to the default output.
            var device = Preferences.Audio.Headsets.ToEnumerableWithNullCheck()
                             .Select(p => outputs.FirstOrDefault(d => d.EquipmentId == p.Id))
                             .FirstOrDefault(d => d != null)
                         ?? outputs.FirstOrDefault(d => d.IsDefault) ?? outputs.FirstOrDefault();
            if (device == null)
                throw new InvalidOperationException($"No audio output device for {type} sounds");
            return device.LoadSound(sound);
        }
    }
}
