/*
 * Identifies a notification by an unsigned quick id. The constructor parameter notificationId is
 * stored as NotificationQuickId.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    using System;

    public class NotificationViewModelEventArgs : System.EventArgs
    {
        public uint NotificationQuickId { get; }

        public NotificationViewModelEventArgs(uint notificationId)
        {
            NotificationQuickId = notificationId;
        }
    }
}
