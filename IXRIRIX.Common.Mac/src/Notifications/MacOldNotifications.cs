/*
 * Shows notifications through the older NSUserNotificationCenter and raises Activated when the
 * user clicks one. That API offers a single action button, so the first entry of actions becomes
 * the button. Its key travels in UserInfo under DefaultActionUserInfoId, and the activation
 * handler pulls it back out as ActionId. As in the newer back end, a Scheduler key per id links a
 * notification to its optional timed removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;

namespace IXRIRIX.Common.Mac.Notifications
{
	public class MacOldNotifications : IMacNotifications, IDisposable
	{
		private readonly NSUserNotificationCenter _center;
		private const string DefaultActionUserInfoId = "#DefaultAction";
		public event EventHandler<NotificationEventArgs> Activated;

		internal MacOldNotifications()
		{
			_center = NSUserNotificationCenter.DefaultUserNotificationCenter;
			_center.DidActivateNotification += (sender, e) =>
			{
				var id = e.Notification.Identifier.ToString();
				var payload = e.Notification.UserInfo.ToDictionary(item => (string) (NSString) item.Key,
					item => item.Value.ToString());
				// The marker entry is taken out of the payload and exposed as ActionId instead, so
				// handlers see only the caller's own payload keys.
				payload.TryRemove(DefaultActionUserInfoId, out var actionId);
				Activated?.Invoke(this, new NotificationEventArgs(id) {ActionId = actionId, Payload = payload});
			};
			//force app.Notifications to be shown in all cases
			_center.ShouldPresentNotification = (c, n) => true;
		}

		private readonly Scheduler _scheduler = new Scheduler();

		public void ShowNotification(string id, string title, string body, TimeSpan? when = null,
			TimeSpan? removeAfter = null,
			Dictionary<string, string> payload = null, Dictionary<string, string> actions = null)
		{
			var nsnot = new NSUserNotification
			{
				Identifier = id,
				Title = title,
				InformativeText = body,
				DeliveryDate = (NSDate) (when == null ? DateTime.Now : DateTime.Now.Add(when.Value))
			};
			if (payload == null)
				payload = new Dictionary<string, string>();
			nsnot.UserInfo = NSDictionary.FromObjectsAndKeys(payload.Values.ToArray(), payload.Keys.ToArray());
			nsnot.HasReplyButton = false;
			if (actions != null && actions.Any())
			{
				var firstPair = actions.First();
				nsnot.ActionButtonTitle = firstPair.Value;
				nsnot.HasActionButton = true;
				// Copying leaves the caller's dictionary unchanged. For example, actions {"open":
				// "Open"} gives a button titled Open and a UserInfo entry "#DefaultAction" =
				// "open".
				var userInfo = new Dictionary<string, string>(payload) {[DefaultActionUserInfoId] = firstPair.Key};
				nsnot.UserInfo = NSDictionary.FromObjectsAndKeys(userInfo.Values.ToArray(), userInfo.Keys.ToArray());
			}

			_scheduler.UnscheduleAction($"#MacNotifications_{id}");
			_center.ScheduleNotification(nsnot);

			if (removeAfter != null)
			{
				_scheduler.ScheduleAction($"#MacNotifications_{id}", removeAfter.Value,
					() =>
					{
						// The closure holds this NSUserNotification instance, and that is what the
						// center removes.
						UiContext.Execute(() => _center.RemoveDeliveredNotification(nsnot));
					}, true);
			}
		}

		public void Initialize()
		{
		}

		public void Dispose()
		{
			_center?.Dispose();
			_scheduler?.Dispose();
		}
	}
}
