/*
 * View that raises CallAction to pass a call action on to its handler.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.EventArgs;
    using System;

    public interface ICallActionsFragment : IFragment
    {
        event EventHandler<CallActionEventArgs> CallAction;
    }
}
