/*
 * Carries event data about a fragment, plus an optional state object that is null when the caller
 * passes none.
 */
using System;

namespace IXRIRIX.Common.Presentation
{
    public class FragmentEventArgs : System.EventArgs
    {
        public IFragment Fragment { get; }

        public StateObject State { get; }

        public FragmentEventArgs(IFragment fragment, StateObject state = null)
        {
            Fragment = fragment;
            State = state;
        }
    }
}
