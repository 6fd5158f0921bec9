/*
 * Lets the user choose the app bar mode. On attach it builds one activated view model for each
 * mode returned by FromAppBarModeEnum and binds that collection to the fragment, and on detach it
 * deactivates them. The chosen mode is kept in the blob's Items as the enum's name.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.ViewModels;
using System.Linq;
using System.Threading.Tasks;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration
{
    /// <summary>
    /// As the ViewModelWithLifecycle owner, this presenter activates each mode view model with
    /// ActivateInline and releases it with Deactivate.
    /// </summary>
    public class AppBarCfgFragmentPresenter : FragmentPresenter<IAppBarCfgFragment>, ICfgFragmentPresenter, ViewModelWithLifecycle.IOwner
    {
        private readonly ObservableCollectionEx<AppBarModeViewModel> _modes = new ObservableCollectionEx<AppBarModeViewModel>();

        public AppBarCfgFragmentPresenter(IViewPresenter parent) :
          base(parent)
        {
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
            // OnDetachFragment only deactivates and does not clear _modes, so the previous set
            // is cleared here before a full set of modes is built again.
            _modes.Clear();
            _modes.AddRange(AppBarModeViewModel.FromAppBarModeEnum().Select(s => s.ActivateInline(this)));
            Fragment.AppBarModes = _modes;
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();
            _modes.ForEach(f => f.Deactivate(this));
        }

        public Task LoadFrom(ConfigurationBlob cfg)
        {
            // If the key is missing, the default is the name of DialingUsingCallback, and the same
            // mode is given to ToSafeEnum as its fallback.
            AppBarMode mode = cfg.Items.GetValueOrDefault("ConfigurationItems.AppBarMode", AppBarMode.DialingUsingCallback.ToString()).ToSafeEnum(AppBarMode.DialingUsingCallback);
            Fragment.SelectedAppBarMode = mode;

            return Task.CompletedTask;
        }

        public Task SaveTo(ConfigurationBlob cfg)
        {
            // The mode is stored as its enum name, which is the form LoadFrom parses back.
            cfg.Items["ConfigurationItems.AppBarMode"] = Fragment.SelectedAppBarMode.ToString();

            return Task.CompletedTask;
        }
    }
}
