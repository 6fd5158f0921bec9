/*
 * Picks the notification back end at start: UserNotifications on macOS 10.14 and later,
 * NSUserNotificationCenter before that. Default stays null until Initialize runs.
 */
using System;
using Foundation;

namespace IXRIRIX.Common.Mac.Notifications
{
	public static class MacNotifications
	{
		public static void Initialize()
		{
			if (NSProcessInfo.ProcessInfo.IsOperatingSystemAtLeastVersion(new NSOperatingSystemVersion(10, 14, 0)))
			{
				var not = new MacNewNotifications();
				not.Initialize();
				Default = not;
			}
			else
				Default = new MacOldNotifications();
		}

		public static void Destroy()
		{
			// Both back ends are disposable; Default still points at the disposed object
			// afterwards.
			if (Default is IDisposable disp)
				disp.Dispose();
		}

		public static IMacNotifications Default { get; private set; }
	}
}
