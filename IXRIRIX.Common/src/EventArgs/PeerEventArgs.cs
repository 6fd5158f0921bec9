/*
 * Event data carrying one Peer, assigned once by the constructor.
 */
using System;
using IXRIRIX.Common.Device;

namespace IXRIRIX.Common.EventArgs
{
	public class PeerEventArgs : System.EventArgs
	{
		public PeerEventArgs(Peer peer)
			=> Peer = peer;
		
		public Peer Peer { get; }
	}
}
