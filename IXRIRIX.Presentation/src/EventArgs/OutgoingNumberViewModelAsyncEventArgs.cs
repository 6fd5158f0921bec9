/*
 * Asynchronous arguments for one outgoing number view model. They add nothing beyond the generic
 * view model base.
 */
using System;
using IXRIRIX.Common;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.EventArgs
{
    public class OutgoingNumberViewModelAsyncEventArgs : ViewModelAsyncEventArgs<OutgoingNumberViewModel>
    {
        public OutgoingNumberViewModelAsyncEventArgs(OutgoingNumberViewModel viewModel)
            : base(viewModel)
        {
        }
    }
}
