/*
 * Offers the echo cancellation, auto gain and noise reduction modes as choices, and moves the
 * chosen modes between the fragment and the default preferences store. Choices travel as enum
 * names in strings. LoadFrom turns each stored string into its enum and hands the fragment that
 * value's name. SaveTo writes the fragment's strings back unchanged under the same three keys.
 */
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Presentation.Fragments.Configuration;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration
{
    public class AudioProcessingCfgFragmentPresenter : FragmentPresenter<IAudioProcessingCfgFragment>, ICfgFragmentPresenter
    {
        public AudioProcessingCfgFragmentPresenter(IViewPresenter parent)
            :
            base(parent)
        {
        }
        
        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();

            // Each list is built from the values of its enum, so the names that LoadFrom writes
            // come from the same enums.
            base.Fragment.AvailableEchoCancellations = EnumViewModel.FromEnum<EchoCancellation>().ToArray();
            base.Fragment.AvailableAutoGains = EnumViewModel.FromEnum<AutoGain>().ToArray();
            base.Fragment.AvailableNoiseReductions = EnumViewModel.FromEnum<NoiseReduction>().ToArray();
        }

        public Task LoadFrom(ConfigurationBlob cfg)
        {
            var p = Common.Preferences.Preferences.Default;

            // ToSafeEnum gets a fallback for each setting: Default for auto gain and echo
            // cancellation, None for noise reduction. ToString then turns the resulting value back
            // into its name for the fragment.
            base.Fragment.SelectedAutoGain = p.GetString("Audio.AutoGain").ToSafeEnum(AutoGain.Default).ToString();
            base.Fragment.SelectedEchoCancellation = p.GetString("Audio.EchoCancellation").ToSafeEnum(EchoCancellation.Default).ToString();
            base.Fragment.SelectedNoiseReduction = p.GetString("Audio.NoiseReduction").ToSafeEnum(NoiseReduction.None).ToString();

            return Task.CompletedTask;
        }

        public Task SaveTo(ConfigurationBlob cfg)
        {
            var p = Common.Preferences.Preferences.Default;

            p.SetString("Audio.AutoGain", base.Fragment.SelectedAutoGain);
            p.SetString("Audio.EchoCancellation", base.Fragment.SelectedEchoCancellation);
            p.SetString("Audio.NoiseReduction", base.Fragment.SelectedNoiseReduction);

            return Task.CompletedTask;
        }
    }
}
