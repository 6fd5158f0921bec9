/*
 * Event data wrapping one merged call, read-only after construction.
 */
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.EventArgs
{
    public class MergedCallModelEventArgs : System.EventArgs
    {
        public MergedCallModel Call { get; }

        public MergedCallModelEventArgs(MergedCallModel call)
        {
            Call = call;
        }
    }
}
