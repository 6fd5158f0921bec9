/*
 * Declares a fragment that shows outgoing numbers from a write-only collection and holds the
 * selected number id. It raises a change-number event with outgoing number view model arguments.
 */
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Fragments
{
    public interface IOutgoingNumbersFragment : IFragment
    {
        string SelectedOutgoingNumberId { get; set; }
        ObservableCollectionEx<OutgoingNumberViewModel> OutgoingNumbers { set; }
        event System.EventHandler<OutgoingNumberViewModelAsyncEventArgs> ChangeNumber;
    }
}
