/*
 * Remote mode choices, which default to Automatic on mobile and Always on desktop.
 */
using System.ComponentModel;

namespace IXRIRIX.Common;

public enum RemoteMode
{
	[Description("Always")] Always = 0,
	[Description("Never")] Never = 1,
	[Description("Automatic")] Automatic = 2
}
