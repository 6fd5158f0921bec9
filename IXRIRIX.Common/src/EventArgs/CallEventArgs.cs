/*
 * Event data carrying one Call; its setter is private, so only the constructor assigns it.
 */
using System;
using IXRIRIX.Common.Device;

namespace IXRIRIX.Common.EventArgs
{
    public class CallEventArgs : System.EventArgs
    {
        public CallEventArgs(Call call)
        {
            Call = call;
        }

        public Call Call { get; private set; }
    }
}
