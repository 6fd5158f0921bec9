/*
 * Holds current notifications, removable by id, and starts composing a call to a number.
 */
using System;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.Managers
{
    public interface INotificationManager
    {
        void ComposeCall(string number);

        NotificationModel[] Notifications { get; }

        void RemoveNotificationById(string id);

        event EventHandler NotificationsChanged;
    }
}
