/*
 * Loads and saves the toolbar always-on-top switch under the
 * "ConfigurationItems.ToolBarAlwaysOnTop" key. Load converts the stored text with ToSafe, with
 * true as the fallback. Save writes "True" or "False" through ToString, which is the text that
 * load converts.
 */
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration
{
    public class ToolbarCfgFragmentPresenter : FragmentPresenter<IToolbarCfgFragment>, ICfgFragmentPresenter
    {
        public ToolbarCfgFragmentPresenter(IViewPresenter parent) : base(parent) {}

        public Task LoadFrom(ConfigurationBlob cfg)
        {
            Fragment.ToolbarAlwaysOnTop = cfg.Items.GetValueOrDefault("ConfigurationItems.ToolBarAlwaysOnTop").ToSafe(true);
            return Task.CompletedTask;
        }

        public Task SaveTo(ConfigurationBlob cfg)
        {
            cfg.Items["ConfigurationItems.ToolBarAlwaysOnTop"] = Fragment.ToolbarAlwaysOnTop.ToString();
            return Task.CompletedTask;
        }
    }
}
