/*
 * Session filter on Connected (0) or Disconnected (1), with display text.
 */
using System.ComponentModel;

namespace IXRIRIX.Common;

public enum SessionStateMatch
{
	[Description("Connected")] Connected = 0,
	[Description("Disconnected")] Disconnected = 1
}
