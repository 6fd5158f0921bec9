using CoreAudio;
using IXRIRIX.Common.Platform;

namespace IXRIRIX.Common.Windows.Platform
{
    // One Core Audio endpoint: a playback (Output) or recording (Input) device.
    public class WindowsAudioDevice : IAudioDevice
    {
        private readonly Endpoint _endpoint;

        public WindowsAudioDevice(Endpoint endpoint)
        {
            _endpoint = endpoint;
        }

        public string Id => _endpoint.Id;

        public string EquipmentId => _endpoint.HardwareId;

        public string Name => _endpoint.Name;

        public AudioDeviceKind Kind => _endpoint.Capture ? AudioDeviceKind.Input : AudioDeviceKind.Output;

        public bool IsDefault => _endpoint.IsDefault;

        public bool IsActive => _endpoint.Active;

        public bool IsMuted
        {
            get => _endpoint.Muted;
            set => _endpoint.Muted = value;
        }

        public ISound LoadSound(RawSound sound) => new WindowsSound(_endpoint, sound.Buffer);
    }
}
