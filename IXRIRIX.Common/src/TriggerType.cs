/*
 * Trigger sources Call, Device, Contact or Button, each with display text.
 */
using System.ComponentModel;

namespace IXRIRIX.Common;

public enum TriggerType
{
	[Description("Call")] Call = 0,
	[Description("Device")] Device = 1,
	[Description("Contact")] Contact = 2,
	[Description("Button")] Button = 3
}
