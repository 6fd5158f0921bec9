/*
 * Event data for IPeerHubManager.PeerInfoUpdated: peer info is fixed, while UpdateResult stays
 * settable and defaults until assigned.
 */
using IXRIRIX.Common.Misc;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.EventArgs
{
    public class PeerHubPeerInfoModelEventArgs : System.EventArgs
    {
        public PeerHubPeerInfoModel PeerInfo { get; }
        public UpdateResult UpdateResult { get; set; }

        public PeerHubPeerInfoModelEventArgs(PeerHubPeerInfoModel p)
        {
            PeerInfo = p;
        }
    }
}
