/*
 * Loads and saves the automatic offhook dialing switch under one configuration key. Load converts
 * the stored text with ToSafe, passing false as the fallback. Save writes the bool's ToString
 * text, "True" or "False".
 */
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration
{
    public class OffhookDialingCfgFragmentPresenter : FragmentPresenter<IOffhookDialingCfgFragment>, ICfgFragmentPresenter
    {
        public OffhookDialingCfgFragmentPresenter(IViewPresenter parent) : base(parent) {}

        public Task LoadFrom(ConfigurationBlob cfg)
        {
            Fragment.AutomaticOffhokDialingEnabled = cfg.Items.GetValueOrDefault("ConfigurationItems.AutomaticOffhookDialingEnabled")
                                                        .ToSafe<bool>(false);
            return Task.CompletedTask;
        }

        public Task SaveTo(ConfigurationBlob cfg)
        {
            // Writes the key on every save, even when the value has not changed.
            cfg.Items["ConfigurationItems.AutomaticOffhookDialingEnabled"] = Fragment.AutomaticOffhokDialingEnabled.ToString();
            return Task.CompletedTask;
        }
    }
}
