/*
 * Declares a fragment that receives microphone, ringer, headset and network interface choices
 * through write-only lists. It exposes the user's picks through readable and settable properties.
 */
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IAudioDevicesCfgFragment : IFragment
    {
        AudioDeviceViewModel[] AvailableMicrophones { set; }
        AudioDeviceViewModel[] AvailableRingers { set; } 
        AudioDeviceViewModel[] AvailableHeadsets { set; }
        /// <summary>
        /// Selections use preference device records, not the view model type used by the available
        /// lists above.
        /// </summary>
        Preferences.Audio.PrefAudioDeviceInfo[] SelectedRingers { get; set; }
        Preferences.Audio.PrefAudioDeviceInfo[] SelectedMicrophones { get; set; }
        Preferences.Audio.PrefAudioDeviceInfo[] SelectedHeadsets { get; set; }
        NetworkInterfaceViewModel[] AvailableNetworkInterfaces { set; }
        string SelectedNetworkInterface { get; set; }       
    }
}
