/*
 * Event data that carries a call history view model, set once in the constructor.
 */
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.EventArgs
{
    public class CallHistoryEventArgs : System.EventArgs
    {
        public CallHistoryEventArgs(CallHistoryViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public CallHistoryViewModel ViewModel { get; }
    }
}
