/*
 * Declares a fragment that is given the app bar mode choices as a write-only collection. The
 * chosen mode stays readable and settable.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IAppBarCfgFragment : IFragment
    {
        ObservableCollectionEx<AppBarModeViewModel> AppBarModes { set; }
        AppBarMode SelectedAppBarMode { get; set; }
    }
}
