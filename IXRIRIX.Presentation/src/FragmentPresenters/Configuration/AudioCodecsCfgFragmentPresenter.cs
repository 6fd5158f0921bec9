/*
 * Offers the branding's supported audio codecs as choices and shows the user's selection. The
 * selection is kept in Preferences.Default under "Audio.Codecs" rather than in the
 * ConfigurationBlob, which neither method uses.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Domain;
using IXRIRIX.Presentation.Fragments.Configuration;
using System.Linq;
using System.Threading.Tasks;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration
{
    public class AudioCodecsCfgFragmentPresenter : FragmentPresenter<IAudioCodecsCfgFragment>, ICfgFragmentPresenter
    {
        public AudioCodecsCfgFragmentPresenter(IViewPresenter parent) :
          base(parent)
        {
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
        }

        public Task LoadFrom(ConfigurationBlob cfg)
        {
            var prefs = Preferences.Default;
            // The choices always come from branding, whatever is saved in preferences.
            Fragment.SupportedCodecs = Branding.General.SupportedAudioCodecs.Value.ToAudioCodecs().Select(s => new EnumViewModel(s)).ToArray();

            var codecs = prefs.GetStringArray("Audio.Codecs");
            // An empty saved list means no choice has been stored yet. In that case every codec
            // the branding supports is preselected; for example, if nothing is saved, the
            // selection is the whole supported list.
            if (codecs.Length == 0)
                codecs = Branding.General.SupportedAudioCodecs.Value;
            Fragment.SelectedCodecs = codecs;

            return Task.CompletedTask;
        }

        public Task SaveTo(ConfigurationBlob cfg)
        {
            var prefs = Preferences.Default;
            // The selection is written straight to preferences, in the order the fragment returns
            // it.
            prefs.SetStringArray("Audio.Codecs", Fragment.SelectedCodecs);
            return Task.CompletedTask;
        }
    }
}
