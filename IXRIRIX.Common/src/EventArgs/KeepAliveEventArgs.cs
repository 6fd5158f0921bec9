/*
 * Event data for one keep-alive iteration: the iteration count plus an optional Error and caller
 * State, both null when omitted.
 */
using System;

namespace IXRIRIX.Common.EventArgs
{
    public class KeepAliveEventArgs : System.EventArgs
    {
        public long Iteration { get; }
        public Exception Error { get; }
        public object State { get; }

        public KeepAliveEventArgs(long iteration, Exception error = null, object state = null)
        {
            Iteration = iteration;
            Error = error;
            State = state;
        }
    }
}
