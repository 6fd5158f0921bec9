/*
 * Carries an activated notification's id, plus the action key and payload strings that each back
 * end fills in after construction.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIX.Common.Mac.Notifications
{
	public class NotificationEventArgs : System.EventArgs
	{
		public string NotificationId { get; }

		public NotificationEventArgs(string notificationId)
		{
			NotificationId = notificationId;
		}

		public string ActionId { get; set; }
		public Dictionary<string, string> Payload { get; set; }
	}
}
