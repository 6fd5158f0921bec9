/*
 * Contact show gesture Click or Swipe, where Click (0) is the presence default.
 */
using System.ComponentModel;

namespace IXRIRIX.Common;

public enum ShowContactMethod
{
	[Description("Click")] Click = 0,
	[Description("Swipe")] Swipe = 1
}
