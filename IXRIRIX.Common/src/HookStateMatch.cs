/*
 * Hook-state filter whose values 1 to 5 match HookState by number, but whose 0 is All rather than
 * Unknown.
 */
using System.ComponentModel;

namespace IXRIRIX.Common;

public enum HookStateMatch
{
	[Description("All")] All = 0,
	[Description("On hook")] OnHook = 1,
	[Description("Off hook")] OffHook = 2,
	[Description("Ringing")] Ringing = 3,
	[Description("Held")] Held = 4,
	[Description("Offline")] Offline = 5
}
