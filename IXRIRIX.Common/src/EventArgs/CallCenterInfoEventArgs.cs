/*
 * Event data pairing a call center id with a Bundle of its info; both are fixed at construction.
 */
using System;
using IXRIRIX.Common.Misc;

namespace IXRIRIX.Common.EventArgs
{
	public class CallCenterInfoEventArgs : System.EventArgs
	{
		public string CallCenterId { get; }

		public CallCenterInfoEventArgs(string callCenterId, Bundle bundle)
		{
			CallCenterId = callCenterId;
			Info = bundle;
		}

		public Bundle Info { get; }
	}
}
