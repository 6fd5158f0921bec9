/*
 * Keeps one keyed collection of notifications built from three sources: a single missed-calls
 * entry from the call history manager, one entry per call in the merged call hub, and at most one
 * compose-call entry. Handlers for both sources rebuild their own part of the collection, and
 * callers can add a compose entry or remove any entry by id. Key prefixes separate the kinds, so
 * each rebuild touches only its own keys.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.Managers
{
    public class NotificationManager : INotificationManager
    {
        private readonly ICallHistoryManager _callHistoryManager;
        private const string ComposeCallId = "#ComposeCallId";
        private const string MissedCallsId = "#MissedCallsId";
        private const string CallNotificationId = "#CallNotification";
        private readonly MergedCallHub _mergedCallHub;
        private readonly ConcurrentDictionary<string, NotificationModel> _notifications = new ConcurrentDictionary<string, NotificationModel>();
        public NotificationManager(UcSession session, ICallHistoryManager callHistoryManager)
        {
            _callHistoryManager = callHistoryManager;
            _mergedCallHub = session.MergedCallHub;
            session.MergedCallHub.MergedCallsChanged += MergedCallHubOnMergedCallsChanged;
            callHistoryManager.CallHistoryChanged += CallHistoryManagerOnCallHistoryChanged;
            // Runs once after subscribing so that existing missed calls are shown without waiting
            // for the first history change.
            OnCallHistoryChanged();
        }

        private void OnCallHistoryChanged()
        {
            var missedCalls = _callHistoryManager.MissedCalls;
            // With no missed calls an existing missed-calls notification is removed and the
            // method returns early.
            if (!missedCalls.Any()) 
            {
                if (_notifications.TryRemove(MissedCallsId, out _))
                    NotificationsChanged.Raise(this);
                return;
            }
            var id = MissedCallsId;
            // Rebuilt from the full current list each time, replacing the previous entry under the
            // same fixed key.
            _notifications[id] = new NotificationModel(id, new MissedCallsModel(missedCalls));
            NotificationsChanged.Raise(this);
        }

        private void CallHistoryManagerOnCallHistoryChanged(object sender, System.EventArgs e)
        {
            OnCallHistoryChanged();
        }

        private void MergedCallHubOnMergedCallsChanged(object sender, System.EventArgs e)
        {
            // Collects the current call-notification keys. Keys for calls still in the hub are
            // taken out of this set below, so what remains belongs to calls that are gone.
            // Example: entries for calls A and B, with the hub now holding B and C, end with B
            // replaced, C added and A removed.
            var ids = _notifications.Where(s => s.Key.StartsWith(CallNotificationId)).Select(s => s.Key).ToSet();
            foreach (var mergedCall in _mergedCallHub.MergedCalls)
            {
                var id = $"{CallNotificationId}_{mergedCall.UniqueId}";
                ids.Remove(id);
              _notifications[id] = new NotificationModel(id, mergedCall);
            }
            foreach (var id in ids)
            {
                _notifications.TryRemove(id,out _);
            }

            NotificationsChanged?.Invoke(this, System.EventArgs.Empty);
        }

        public void ComposeCall(string number)
        {
            // Only one compose entry exists at a time: any earlier one is removed before the new
            // key, made of the prefix plus the number, is stored.
            _notifications.RemoveWhere(w=>w.Key.StartsWith(ComposeCallId));
            var composeCallId = $"{ComposeCallId}_{number}";
            _notifications[composeCallId] = new NotificationModel(composeCallId, new ComposeCallModel(number));
            NotificationsChanged.Raise(this);
        }

        public NotificationModel[] Notifications => _notifications.Values.ToArray();

        public void RemoveNotificationById(string id)
        {
            _notifications.TryRemove(id, out _);
            // Raises even when no entry had that id.
            NotificationsChanged.Raise(this);
        }

        public event EventHandler NotificationsChanged;
    }
}
