using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using IXRIRIX.Common;
using IXRIRIX.Presentation.ViewModels;
using MyWebWindow.Native;

namespace IXRIRIX.Presentation.X.Fragments.Notifications
{
    // Hides compose notifications after their lifetime, and call notifications that long after the call connected.
    public class AutoNotificationHider : IDisposable
    {
        public class NotificationEventArgs : System.EventArgs
        {
            public NotificationEventArgs(NotificationViewModel notification)
            {
                Notification = notification;
            }

            public NotificationViewModel Notification { get; }
        }

        private readonly Dictionary<NotificationViewModel, Timer> _timers = new Dictionary<NotificationViewModel, Timer>();
        private readonly List<MergedCallNotificationViewModel> _calls = new List<MergedCallNotificationViewModel>();

        public int ComposeCallTtlSeconds { get; set; }

        public int ConnectedCallTtlSeconds { get; set; }

        // Hides are raised on this window's UI thread once it is set.
        public INativeWebWindow Owner { get; set; }

        public event EventHandler<NotificationEventArgs> HideNotification;

        public void RegisterNotification(NotificationViewModel vm)
        {
            switch (vm)
            {
                case ComposeCallNotificationViewModel _:
                    Schedule(vm, ComposeCallTtlSeconds);
                    break;
                case MergedCallNotificationViewModel callVm:
                    callVm.Payload.PropertyChanged += CallOnPropertyChanged;
                    ScheduleIfConnected(callVm);
                    break;
            }
        }

        public void UnregisterNotification(NotificationViewModel vm)
        {
            if (vm is MergedCallNotificationViewModel callVm)
            {
                callVm.Payload.PropertyChanged -= CallOnPropertyChanged;
                _calls.Remove(callVm);
            }

            Cancel(vm);
        }

        private void CallOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(MergedCallViewModel.CallState))
            {
                return;
            }

            lock (_timers)
            {
                foreach (var vm in new List<NotificationViewModel>(_timers.Keys))
                {
                    if (vm.Payload == sender)
                    {
                        Cancel(vm);
                    }
                }
            }

            foreach (var vm in _calls)
            {
                if (vm.Payload == sender)
                {
                    ScheduleIfConnected(vm);
                }
            }
        }

        private void ScheduleIfConnected(MergedCallNotificationViewModel vm)
        {
            if (!_calls.Contains(vm))
            {
                _calls.Add(vm);
            }

            if (vm.Payload.CallState == CallState.Connected)
            {
                Schedule(vm, ConnectedCallTtlSeconds);
            }
        }

        private void Schedule(NotificationViewModel vm, int seconds)
        {
            // Zero or less keeps the notification until it is closed.
            if (seconds <= 0)
            {
                return;
            }

            lock (_timers)
            {
                Cancel(vm);
                _timers[vm] = new Timer(_ => Hide(vm), null, TimeSpan.FromSeconds(seconds), Timeout.InfiniteTimeSpan);
            }
        }

        private void Cancel(NotificationViewModel vm)
        {
            lock (_timers)
            {
                if (_timers.TryGetValue(vm, out var timer))
                {
                    timer.Dispose();
                    _timers.Remove(vm);
                }
            }
        }

        private void Hide(NotificationViewModel vm)
        {
            lock (_timers)
            {
                if (!_timers.ContainsKey(vm))
                {
                    return;
                }

                _timers[vm].Dispose();
                _timers.Remove(vm);
            }

            var args = new NotificationEventArgs(vm);
            if (Owner != null)
            {
                Owner.ExecuteOnUiThread(() => HideNotification?.Invoke(this, args));
            }
            else
            {
                HideNotification?.Invoke(this, args);
            }
        }

        public void Dispose()
        {
            lock (_timers)
            {
                foreach (var timer in _timers.Values)
                {
                    timer.Dispose();
                }

                _timers.Clear();
            }

            foreach (var vm in _calls)
            {
                vm.Payload.PropertyChanged -= CallOnPropertyChanged;
            }

            _calls.Clear();
        }
    }
}
