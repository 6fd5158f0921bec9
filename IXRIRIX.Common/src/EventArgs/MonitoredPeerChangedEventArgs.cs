/*
 * Event data for a MonitoredPeer that was added, removed or had its counter change; the
 * constructor sets only MonitoredPeer and Change, leaving Peer null and Counter 0 until assigned.
 */
using System;
using IXRIRIX.Common.Device;

namespace IXRIRIX.Common.EventArgs
{
	public class MonitoredPeerChangedEventArgs : System.EventArgs
	{
		public MonitoredPeerChangedEventArgs(MonitoredPeer mp, ChangeType ct)
		{
			MonitoredPeer = mp;
			Change = ct;
		}

		public Peer Peer { get; set; }
		public ChangeType Change { get; set; }
		public int Counter { get; set; }
		public MonitoredPeer MonitoredPeer { get; }

		public enum ChangeType
		{
			CounterChanged,
			Added,
			Removed
		}
	}
}
