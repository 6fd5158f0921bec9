/*
 * Async event data naming a call center action, optionally with the call center view model it
 * applies to. The one-argument constructor chains to the two-argument one with a null view model.
 */
using IXRIRIX.Common;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.EventArgs
{
    public class CallCenterActionViewModelAsyncEventArgs : ViewModelAsyncEventArgs<CallCenterViewModel>
    {
        public CallCenterActionViewModelAsyncEventArgs(CallCenterAction action) : this(action, null) {}

        public CallCenterActionViewModelAsyncEventArgs(CallCenterAction action, CallCenterViewModel viewModel) :
            base(viewModel)
        {
            Action = action;
        }

        public CallCenterAction Action { get; }
    }
}
