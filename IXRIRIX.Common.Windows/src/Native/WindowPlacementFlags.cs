/*
 * Win32 window placement flag bits, which combine with bitwise OR.
 */
using System;

namespace IXRIRIX.Common.Windows.Native
{
	[Flags]
	public enum WindowPlacementFlags : int
	{
		WPF_SETMINPOSITION = 0x00000001,
		WPF_RESTORETOMAXIMIZED = 0x00000002,
		WPF_ASYNCWINDOWPLACEMENT = 0x00000004,
	}
}
