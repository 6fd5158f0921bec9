/*
 * Shows notifications through the UserNotifications framework and reports taps and action buttons
 * as Activated events. Initialize must run once first. It requests authorization and makes this
 * object the center's delegate, without which DidReceiveNotificationResponse is never called.
 * ShowNotification builds the content, an optional action category and an optional delay trigger,
 * then adds the request. A per-id key in the Scheduler ties each notification to its pending
 * removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;
using UserNotifications;

namespace IXRIRIX.Common.Mac.Notifications
{
	public class MacNewNotifications : UNUserNotificationCenterDelegate, IMacNotifications
	{
		private readonly Scheduler _scheduler = new Scheduler();

		internal MacNewNotifications()
		{
		}

		public override void DidReceiveNotificationResponse(UNUserNotificationCenter center,
			UNNotificationResponse response, Action completionHandler)
		{
			// For a plain click this is the framework's default action identifier; otherwise it is
			// the key given in the actions dictionary.
			var actionId = response.ActionIdentifier.ToString();
			// Null when the notification carried no UserInfo. ShowNotification stores string keys,
			// so the cast back through NSString holds for notifications shown here.
			var payload = response.Notification.Request.Content.UserInfo?
				.ToDictionary(item => (string) (NSString) item.Key, item => item.Value.ToString());
			Activated?.Invoke(this, new NotificationEventArgs(response.Notification.Request.Identifier)
			{
				Payload = payload,
				ActionId = actionId
			});
			// The framework expects this handler to be called once handling is done.
			completionHandler();
		}

		public void ShowNotification(string id, string title, string body, TimeSpan? when = null,
			TimeSpan? removeAfter = null,
			Dictionary<string, string> payload = null, Dictionary<string, string> actions = null)
		{
			// This is the same key as the removal scheduled below, so showing an id again first
			// drops any removal pending from an earlier call.
			_scheduler.UnscheduleAction($"#MacNotifications_{id}");

			var content = new UNMutableNotificationContent
			{
				Title = title,
				Body = body,
			};
			if (payload != null)
				content.UserInfo = NSDictionary.FromObjectsAndKeys(payload.Values.ToArray(), payload.Keys.ToArray());
			if (actions != null)
			{
				var unActions = actions
					.Select(s => UNNotificationAction.FromIdentifier(s.Key, s.Value, UNNotificationActionOptions.None))
					.ToArray();
				// Every call with actions registers the single category "Category.Actions", built
				// from this call's actions.
				UNUserNotificationCenter.Current.SetNotificationCategories(new NSSet<UNNotificationCategory>(
					UNNotificationCategory.FromIdentifier("Category.Actions", unActions,
						Array.Empty<string>(), UNNotificationCategoryOptions.None)));
				content.CategoryIdentifier = "Category.Actions";
			}
			UNTimeIntervalNotificationTrigger trigger = null;
			// A null trigger asks for immediate delivery. A 90-second TimeSpan, for example,
			// becomes a one-shot trigger 90 seconds out.
			if (when != null)
				trigger = UNTimeIntervalNotificationTrigger.CreateTrigger(when.Value.TotalSeconds, false);
			var request = UNNotificationRequest.FromIdentifier(id, content, trigger);
			UNUserNotificationCenter.Current.AddNotificationRequest(request, err =>
			{
				if (err != null)
				{
					Logger.Error($"Couldn't add notification request: {err}");
				}
				else
				{
					Logger.Debug("Notification added");
				}
			});

			if (removeAfter != null)
			{
				_scheduler.ScheduleAction($"#MacNotifications_{id}", removeAfter.Value, () =>
				{
					// Removal is routed through UiContext.Execute and targets the delivered
					// notification with the same id.
					UiContext.Execute(() => UNUserNotificationCenter.Current.RemoveDeliveredNotifications(new[] {id}));
				}, true);
			}
		}

		public void Initialize()
		{
			UNUserNotificationCenter.Current.RequestAuthorization(UNAuthorizationOptions.Alert,
				(approved, err) =>
				{
					if (err != null)
					{
						Logger.Error($"Notification error: {err} (approved: {approved})");
					}
					else
					{
						Logger.Debug("Notifications approved");
					}
				});
			UNUserNotificationCenter.Current.Delegate = this;
		}

		public event EventHandler<NotificationEventArgs> Activated;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_scheduler?.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
