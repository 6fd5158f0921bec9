/*
 * View that raises CallCenterAction with a call center action view model for asynchronous
 * handling.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using System;
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.EventArgs;

    public interface ICallCenterActionsFragment : IFragment
    {
        event EventHandler<CallCenterActionViewModelAsyncEventArgs> CallCenterAction;
    }
}
