/*
 * Async event data for a call action on a merged call. Action and Call are fixed at construction,
 * while Tel and Kind can be set afterwards. Kind starts as Default, the zero value of its enum.
 */
using IXRIRIX.Common;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.EventArgs
{
    public class CallActionEventArgs : AsyncEventArgs
    {
        public CallActionEventArgs(CallAction action, MergedCallViewModel call)
        {
            Action = action;
            Call = call;
        }

        public MergedCallViewModel Call { get; }

        public CallAction Action { get; }

        public string Tel { get; set; }

        public ActionKind Kind { get; set; }

        public enum ActionKind
        {
            Default,
            BeforeAction,
            CancelBeforeAction
        }
    }
}
