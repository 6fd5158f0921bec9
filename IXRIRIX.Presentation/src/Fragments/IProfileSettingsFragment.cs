/*
 * Declares a fragment that is given profile settings write-only. It raises a fetch event whose
 * argument type carries the request for settings.
 */
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Fragments
{
    public interface IProfileSettingsFragment : IFragment
    {
        ObservableCollectionEx<ProfileSettingViewModel> ProfileSettings { set; }
        event System.EventHandler<FetchProfileSettingsAsyncEventArgs> FetchSettings;
    }
}
