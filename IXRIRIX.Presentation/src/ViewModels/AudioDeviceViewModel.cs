/*
 * Read-only snapshot of one audio device for selection lists. Its id is the device's equipment id.
 */
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.ViewModels
{
    public class AudioDeviceViewModel : ViewModel
    {
        public AudioDeviceViewModel(IAudioDevice audioDevice)
        {
            Id = audioDevice.EquipmentId;
            Name = audioDevice.Name;
            IsActive = audioDevice.IsActive;
        }

        public bool IsActive { get; }

        public string Name { get; }
    }
}
