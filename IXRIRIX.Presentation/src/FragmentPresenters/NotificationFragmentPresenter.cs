/*
 * Keeps a fragment's list of notification view models in step with the notification manager. On
 * attach it subscribes to manager, event bus, config and fragment dismiss events, and each
 * notification or config change schedules a consume 100 ms later on a scheduler created from the
 * current context. Detach undoes the subscriptions, deactivates the entries and disposes that
 * scheduler. A consume filters notifications by configuration, then synchronizes the collection by
 * id, building a typed view model per payload kind and updating kept ones in place. The presenter
 * itself is the services object and lifecycle owner handed to every view model it creates.
 */
using System;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Services;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Commands;
using IXRIRIX.Domain.Core;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Domain.Services;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.Services.EventBusMessages;
using IXRIRIX.Presentation.ViewModels;
using EventArgs = System.EventArgs;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class NotificationFragmentPresenter : FragmentPresenter<INotificationFragment>,
        ContactViewModel.IServices,
        CrmAddinActionViewModel.IServices,
        AddressBookRecordTypeViewModel.IServices,
        CrmRelatedDataRecordViewModel.IServices,
        SearchAddressBookRecordViewModel.IServices,
        ViewModelWithLifecycle.IOwner
    {
        #region Fields

        readonly INotificationManager _notificationManager;
        readonly Services.IEventBusService _eventBusService;
        /// <summary>
        /// One collection lives for the presenter's lifetime and is handed to the fragment on every
        /// attach, so entries survive a detach and later consumes update them rather than rebuild
        /// them.
        /// </summary>
        readonly ObservableCollectionEx<NotificationViewModel> _notifications = new ObservableCollectionEx<NotificationViewModel>();
        /// <summary>
        /// Created on each attach and disposed on detach, so scheduling a consume is only valid
        /// while a fragment is attached.
        /// </summary>
        Scheduler _scheduler;

        #endregion



        #region .ctor

        /// <summary>
        /// Only stores dependencies; nothing is subscribed or scheduled until OnAttachFragment
        /// runs.
        /// </summary>
        public NotificationFragmentPresenter(INotificationManager notificationManager, ICrmAddinManager crmAddinManager, IMergedCallHubManager mergedCallHubManager, IPeerHubManager peerHubManager, IViewPresenter parent, IConfigManager configManager, Services.IEventBusService eventBusService, UcSession session) : base(parent)
        {
            Session = session;
            ConfigManager = configManager;
            _notificationManager = notificationManager;
            CrmAddinManager = crmAddinManager;
            MergedCallHubManager = mergedCallHubManager;
            PeerHubManager = peerHubManager;

            _eventBusService = eventBusService;
        }

        #endregion



        #region Inherited members

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();

            Fragment.DismissNotification -= FragmentOnDismissNotification;
            _eventBusService.EventPosted -= EventBusServiceOnEventPosted;
            ConfigManager.ConfigUpdated -= ConfigManagerOnConfigUpdated;
            _notificationManager.NotificationsChanged -= NotificationManagerOnNotificationsChanged;

            // Pairs with the Activate calls made on creation and on re-attach, always with this
            // presenter as owner.
            _notifications.ForEach(f => f.Deactivate(this));

            _scheduler.Dispose();
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();

            // A new scheduler is required because detach disposed the previous one, and it must
            // exist before the handlers below can schedule anything.
            _scheduler = Scheduler.FromCurrentContext();

            _notificationManager.NotificationsChanged += NotificationManagerOnNotificationsChanged;
            _eventBusService.EventPosted += EventBusServiceOnEventPosted;
            ConfigManager.ConfigUpdated += ConfigManagerOnConfigUpdated;
            Fragment.DismissNotification += FragmentOnDismissNotification;
            Fragment.Notifications = _notifications;
            // Entries deactivated on detach are activated again, as the consume only updates them.
            _notifications.ForEach(f => f.Activate(this));

            // An initial consume picks up notifications that already existed before this attach,
            // since no change event will announce them.
            ScheduleConsumeNotifications();
        }

        #endregion




        private void ScheduleConsumeNotifications()
        {
            // The work goes through OnFragment, so ConsumeNotifications receives the current
            // fragment rather than being called directly.
            _scheduler.ScheduleAction(TimeSpan.FromMilliseconds(100), () => OnFragment(ConsumeNotifications), nameof(ScheduleConsumeNotifications));

        }

        void ConfigManagerOnConfigUpdated(object sender, System.EventArgs e)
        {
            ScheduleConsumeNotifications();
        }

        void EventBusServiceOnEventPosted(object sender, EventArgs.EventPostedEventArgs e)
        {
            OnFragment(f =>
            {
                switch (e.Message)
                {
                    case CrmRecordSavedEventBusMessage _:
                        // Only a saved CRM record matters here: it refreshes the payload of every
                        // missed-calls entry, and other messages are ignored.
                        _notifications.OfType<MissedCallsNotificationViewModel>().ForEach(vm =>
                        {
                            vm.Payload.Refresh();
                        });
                        break;
                }
            });
        }

        void FragmentOnDismissNotification(object sender, EventArgs.NotificationViewModelEventArgs e)
        {
            // Entries are matched by QuickId; an unknown id or a non-dismissable entry leaves
            // everything unchanged.
            var m = _notifications.FirstOrDefault(f => f.QuickId.Equals(e.NotificationQuickId));

            if (m == null)
                return;

            if (m.Dismissable)
            {
                if (m is MissedCallsNotificationViewModel missedCall)
                {
                    // For missed calls, the newest missed-call time is stored under a fixed
                    // preference key before the notification is removed.
                    var time = missedCall.Payload.MaxTimeUtc;

                    Preferences.Default.SetDateTime("Misc.LastMissedCallTime", time);
                }

                // Only the manager's notification is removed here; the local entry goes when a
                // later consume no longer finds it.
                _notificationManager.RemoveNotificationById(m.Notification.Id);
            }
        }


        private bool CheckNotification(ConfigurationBlob cfg, NotificationModel n)
        {
            // Call and missed-call notifications are hidden in partner mode; otherwise each shows
            // unless its config item says otherwise, with true passed as the fallback. Any other
            // payload always passes.
            if (n.Payload is MergedCallModel)
                return !UcEnvironment.IsPartnerMode && cfg.Items.GetValueOrDefault("ConfigurationItems.ShowPreviewForCallNotifications").ToSafe(true);
            else if (n.Payload is MissedCallsModel)
                return !UcEnvironment.IsPartnerMode && cfg.Items.GetValueOrDefault("ConfigurationItems.ShowPreviewForMissedCalls").ToSafe(true);
            else
                return true;
        }

        void ConsumeNotifications(INotificationFragment f)
        {
            // The configuration is read once per consume and shared by every CheckNotification
            // call.
            var cfg = ConfigManager.GetConfigurationBlob();
            var items = _notificationManager.Notifications.Where(n => CheckNotification(cfg, n)).ToArray();

            // Both sides are keyed by Id. The first lambda builds and activates a view model for a
            // new notification, the second deactivates a dropped one, and the third updates a kept
            // one.
            _notifications.Synchronize2(items, p => p.Id, p => p.Id, n =>
            {
                NotificationViewModel vm;

                switch (n.Payload)
                {
                    case MergedCallModel s:
                        vm = new MergedCallNotificationViewModel(n, new MergedCallViewModel(s, this));
                        break;
                    case ComposeCallModel s:
                        vm = new ComposeCallNotificationViewModel(n, s);
                        break;
                    case MissedCallsModel s:
                        vm = new MissedCallsNotificationViewModel(n, new MissedCallsViewModel(s, this));
                        break;
                    default:
                        // A payload type without a view model throws, carrying the notification
                        // id.
                        throw new NotSupportedException(n.Id);
                }


                vm.Activate(this);

                return vm;
            }, true, vm =>
            {
                vm.Deactivate(this);
            }, (vm, m) =>
            {
                // Compose-call entries have no branch, so they keep the model they were created
                // with.
                switch (vm.Payload)
                {
                    case MergedCallViewModel s:
                        s.Update((MergedCallModel)m.Payload);
                        break;
                    case MissedCallsViewModel s:
                        s.Update((MissedCallsModel)m.Payload);
                        break;
                }
            });
        }

        void NotificationManagerOnNotificationsChanged(object sender, System.EventArgs e)
        {
            ScheduleConsumeNotifications();
        }


        public IAddinImageProfileProvider AddinImageProfileProvider => null;

        public IAddinActionImageProfileProvider AddinActionImageProfileProvider => Fragment?.AddinActionImageProfileProvider;

        public IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider => Fragment?.HookStateThumbnailImageProfileProvider;

        public IHookStateImageProfileProvider HookStateImageProfileProvider => Fragment?.HookStateImageProfileProvider;

        public IThumbnailImageProfileProvider ThumbnailImageProfileProvider => null;

        public IConfigManager ConfigManager { get; }

        public IPeerHubManager PeerHubManager { get; }

        public UcSession Session { get; }
        public ICrmAddinManager CrmAddinManager { get; }
        public IMergedCallHubManager MergedCallHubManager { get; }
    }
}
