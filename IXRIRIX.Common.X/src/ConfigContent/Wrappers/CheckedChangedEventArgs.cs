/*
 * Carries a new checked state, fixed at construction, to handlers of a checked-changed event.
 */
using System;

namespace IXRIRIX.Common.X.ConfigContent.Wrappers
{
    public class CheckedChangedEventArgs : System.EventArgs
    {
        public bool CheckedState { get; }

        public CheckedChangedEventArgs(bool checkedState)
        {
            CheckedState = checkedState;
        }
    }
}
