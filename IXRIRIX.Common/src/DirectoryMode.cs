/*
 * Directory mode choices with display text, where AutoDetect (0) is also the login default.
 */
using System.ComponentModel;

namespace IXRIRIX.Common;

public enum DirectoryMode
{
	[Description("Auto detect")] AutoDetect = 0,
	[Description("Group")] Group = 1,
	[Description("Enterprise")] Enterprise = 2
}
