/*
 * Event data for IPeerHubManager.CapReadyChanged, pairing one peer feature capability with whether
 * it is ready.
 */
using IXRIRIX.Common;

namespace IXRIRIX.Domain.EventArgs
{
    public class PeerCapReadyChangedEventArgs : System.EventArgs
    {
        public PeerFeatureCap Cap { get; }
        public bool IsReady { get; }

        public PeerCapReadyChangedEventArgs(PeerFeatureCap cap, bool isReady)
        {
            Cap = cap;
            IsReady = isReady;
        }
    }
}
