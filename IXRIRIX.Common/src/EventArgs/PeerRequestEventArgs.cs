/*
 * Event data carrying one PeerRequest, assigned once by the constructor.
 */
using IXRIRIX.Common.Device;

namespace IXRIRIX.Common.EventArgs
{
	public class PeerRequestEventArgs : System.EventArgs
	{
		public PeerRequest PeerRequest { get; }
        public PeerRequestEventArgs(PeerRequest peerRequest)
            => PeerRequest = peerRequest;
	}
}
