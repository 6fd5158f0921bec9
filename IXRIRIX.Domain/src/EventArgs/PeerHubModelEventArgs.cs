/*
 * Base event data holding one peer-hub peer; FetchPeerHubModelEventArgs extends it and
 * PeerProfileChanged uses it.
 */
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.EventArgs
{
    public class PeerHubModelEventArgs : System.EventArgs
    {
        public PeerHubPeerModel Peer { get;  }

        public PeerHubModelEventArgs(PeerHubPeerModel peerHubModel)
        {
            Peer = peerHubModel;
        }
    }
}
