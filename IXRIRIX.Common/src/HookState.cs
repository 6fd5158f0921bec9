/*
 * Line or call states from Unknown (0) to FailedCall (15), each with display text. Values 1 to 5
 * (OnHook to Offline) share numbers and names with HookStateMatch, but 0 is Unknown here and All
 * there. Display texts also differ, for example "Onhook" here against "On hook" in HookStateMatch.
 */
using System.ComponentModel;

namespace IXRIRIX.Common;

public enum HookState
{
	[Description("Unknown")] Unknown = 0,
	[Description("Onhook")] OnHook = 1,
	[Description("Offhook")] OffHook = 2,
	[Description("Ringing")] Ringing = 3,
	[Description("Held")] Held = 4,
	[Description("Offline")] Offline = 5,
	[Description("Failed")] Failed = 6,
	[Description("No calls")] NoCalls = 7,
	[Description("No license")] NoLicense = 8,
	[Description("No monitor")] NoMonitor =9,
	[Description("Do not disturb")] DoNotDisturb = 10,
	[Description("Busy")] Busy = 11,
	[Description("In call")] InCall = 12,
	[Description("Conference")] Conference = 13,
	[Description("Voice mail")] VoiceMail = 14,
	[Description("Failed call")] FailedCall = 15
}
