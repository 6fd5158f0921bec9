/*
 * View that shows a collection of call centers, which can be both set and read back.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using IXRIRIX.Common.Misc;
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.ViewModels;

    public interface ICallCenterListFragment : IFragment
    {
        ObservableCollectionEx<CallCenterViewModel> CallCenters { get; set; }
    }
}
