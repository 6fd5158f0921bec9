using System;
using System.Collections.Specialized;
using System.Linq;
using IXRIRIX.Common.Misc;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.X.Fragments
{
    // Watches the notification list without showing it, so a view can react when notifications arrive.
    public class SimpleNotificationFragment : BaseFragment, INotificationFragment
    {
        private ObservableCollectionEx<NotificationViewModel> _notifications;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event EventHandler<NotificationViewModelEventArgs> DismissNotification;

        public bool HasNotifications => _notifications != null && _notifications.Any();

        public ObservableCollectionEx<NotificationViewModel> Notifications
        {
            set
            {
                if (_notifications != null)
                {
                    _notifications.CollectionChanged -= OnNotificationsChanged;
                }

                _notifications = value;

                if (_notifications != null)
                {
                    _notifications.CollectionChanged += OnNotificationsChanged;
                }
            }
        }

        public IHookStateImageProfileProvider HookStateImageProfileProvider => null;
        public IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider => null;
        public IAddinActionImageProfileProvider AddinActionImageProfileProvider => null;

        private void OnNotificationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }
    }
}
