/*
 * Wraps the macOS user notification center behind one shared instance: it delivers notifications,
 * forwards activation clicks through Activated, and can remove a delivered notification after a
 * delay. Timed removals are tracked in a Scheduler under a key built from the notification's
 * Identifier, so each identifier has at most one pending removal.
 */
using System;
using Foundation;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;

namespace IXRIRIX.Common.Mac
{
    public class MacNotifications
    {
        readonly NSUserNotificationCenter _center;
        readonly Scheduler _scheduler = new Scheduler(null);
        public event EventHandler<UNCDidActivateNotificationEventArgs> Activated;

        MacNotifications()
        {
            _center = NSUserNotificationCenter.DefaultUserNotificationCenter;
            _center.DidActivateNotification += (sender, e) =>
            {
                Activated?.Invoke(this, e);
            };
            _center.DidDeliverNotification += (sender, e) => { };
            // Returning true presents notifications even while the app is frontmost.
            _center.ShouldPresentNotification = (c, n) => true;
        }

        public void RemoveNotification(NSUserNotification n)
        {
            _center.RemoveDeliveredNotification(n);
        }

        public void ScheduleNotification(NSUserNotification n, TimeSpan? removeAfter = null)
        {
            // Cancels any removal left from an earlier call with the same identifier, so it cannot
            // remove the new delivery early.
            _scheduler.UnscheduleAction("#MacNotifications_" + n.Identifier);

            _center.ScheduleNotification(n);

            if (removeAfter != null)
            {
                _scheduler.ScheduleAction(
                    "#MacNotifications_" + n.Identifier,
                    removeAfter.Value,
                    () =>
                    {
                        // The removal runs through UiContext rather than directly in the
                        // scheduler's callback.
                        UiContext.Execute(() =>
                        {
                            _center.RemoveDeliveredNotification(n);
                        });
                    });
            }
        }

        /// <summary>
        /// The constructor is private, so all callers share this instance with its single set of
        /// center handlers and scheduler.
        /// </summary>
        public static MacNotifications Default { get; } = new MacNotifications();
    }
}
