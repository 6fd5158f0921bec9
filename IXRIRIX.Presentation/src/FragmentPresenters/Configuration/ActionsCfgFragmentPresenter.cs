using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration
{
    /// <summary>
    /// Loads and saves whether a record's edit action is offered instead of its plain show action.
    /// </summary>
    public class ActionsCfgFragmentPresenter : FragmentPresenter<IActionsCfgFragment>, ICfgFragmentPresenter
    {
        public ActionsCfgFragmentPresenter(IViewPresenter parent) : base(parent) {}

        public Task LoadFrom(ConfigurationBlob cfg)
        {
            // A missing or unparsable value is read as false, as the actions' readers read it.
            Fragment.PreferEditAction = cfg.Items.GetValueOrDefault("ConfigurationItems.PreferEditAction").ToSafe(false);
            return Task.CompletedTask;
        }

        public Task SaveTo(ConfigurationBlob cfg)
        {
            cfg.Items["ConfigurationItems.PreferEditAction"] = Fragment.PreferEditAction.ToString();
            return Task.CompletedTask;
        }
    }
}
