/*
 * Pending request from a peer, identified by Id. Accept passes this request and the
 * accept-or-reject choice back to the feature that holds it.
 */
using System.Threading.Tasks;
using IXRIRIX.Common.Device.Features;

namespace IXRIRIX.Common.Device
{
    public sealed class PeerRequest
    {
        public PeerRequest(IPeerFeature peerFeature, string id)
        {
            PeerFeature = peerFeature;
            Id = id;
        }

        public IPeerFeature PeerFeature { get; }
        public string Id { get; }
        public Task Accept(bool accept) => PeerFeature.AcceptPeerRequest(this, accept);
    }
}
