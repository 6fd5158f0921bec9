/*
 * Event data carrying one AvailabilityPair, set once by the constructor and only readable after.
 */
using System;
using IXRIRIX.Common.Core;

namespace IXRIRIX.Common.EventArgs
{
	public class AvailabilityEventArgs : System.EventArgs
	{
		public AvailabilityEventArgs(AvailabilityPair availability)
		{
			Availability = availability;
		}

		public AvailabilityPair Availability { get; }
	}
}
