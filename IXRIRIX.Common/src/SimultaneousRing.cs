/*
 * Simultaneous ring either skips while on a call (0) or rings for all calls.
 */
using System.ComponentModel;

namespace IXRIRIX.Common;

public enum SimultaneousRing
{
	[Description("Don't ring if on a call")] DoNotRingIfOnACall = 0,
	[Description("Ring for all incoming calls")] RingForAllIncomingCalls = 1
}
