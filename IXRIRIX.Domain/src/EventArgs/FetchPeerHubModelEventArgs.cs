/*
 * Adds a settable Result profile to PeerHubModelEventArgs, for IPeerHubManager.PeerProfileFetched;
 * null until set.
 */
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.EventArgs
{
    public class FetchPeerHubModelEventArgs : PeerHubModelEventArgs
    {
        public PeerProfileModel Result { get; set; }

        public FetchPeerHubModelEventArgs(PeerHubPeerModel peerHubModel) : base(peerHubModel)
        {
        }
    }
}
