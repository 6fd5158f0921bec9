/*
 * Common contract for both macOS notification back ends: show or schedule a notification by id,
 * and report activations through Activated.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIX.Common.Mac.Notifications
{
	public interface IMacNotifications
	{
		void ShowNotification(string id, string title, string body, TimeSpan? when = null,
			TimeSpan? removeAfter = null,
			Dictionary<string, string> payload = null, Dictionary<string, string> actions = null);

		event EventHandler<NotificationEventArgs> Activated;
	}
}
