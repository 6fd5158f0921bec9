/*
 * DndMatch options All, On or Off with display text, where All is zero.
 */
using System.ComponentModel;

namespace IXRIRIX.Common;

public enum DndMatch
{
	[Description("All")] All = 0,
	[Description("On")] On = 1,
	[Description("Off")] Off = 2
}
