/*
 * Event data wrapping one NotificationModel; the property shares its type's name and is read-only.
 */
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.EventArgs
{
    public class NotificationEventArgs : System.EventArgs
    {
        public NotificationModel NotificationModel { get; }

        public NotificationEventArgs(NotificationModel notificationModel)
        {
            NotificationModel = notificationModel;
        }
    }
}
