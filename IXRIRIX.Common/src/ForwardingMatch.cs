/*
 * Forwarding match options, where None is zero and displays as a dash.
 */
using System.ComponentModel;

namespace IXRIRIX.Common;

public enum ForwardingMatch
{
	[Description("-")] None = 0,
	[Description("All")] All = 1,
	[Description("On")] On = 2,
	[Description("Off")] Off = 3
}
