/*
 * Copies the analytics opt-in between the shared Preferences.Analytics setting and the fragment.
 * Both methods ignore the ConfigurationBlob, so this setting is kept outside the blob and is
 * written to preferences as soon as SaveTo runs.
 */
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Fragments.Configuration;
using System.Threading.Tasks;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration
{
    public class AnalyticsCfgFragmentPresenter : FragmentPresenter<IAnalyticsCfgFragment>, ICfgFragmentPresenter
    {
        public AnalyticsCfgFragmentPresenter(IViewPresenter parent) :
          base(parent)
        {
        }

        public Task LoadFrom(ConfigurationBlob cfg)
        {
            Fragment.SendAnalytics = Preferences.Analytics.SendAnalytics;
            return Task.CompletedTask;
        }

        public Task SaveTo(ConfigurationBlob cfg)
        {
            Preferences.Analytics.SendAnalytics = Fragment.SendAnalytics;
            return Task.CompletedTask;
        }
    }
}
