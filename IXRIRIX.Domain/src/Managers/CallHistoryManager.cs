using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.Managers
{
    /// <summary>
    /// The call history of every device with a call-history feature, newest first. It is fetched
    /// again once the devices are loaded and whenever a merged call has finished.
    /// </summary>
    public class CallHistoryManager : ICallHistoryManager
    {
        private readonly UcSession _session;
        private readonly object _lock = new object();
        private HashSet<string> _activeCalls = new HashSet<string>();
        private CallHistoryItemModel[] _callHistory = new CallHistoryItemModel[0];

        public CallHistoryManager(UcSession session, IDeviceHubManager deviceHubManager)
        {
            _session = session;
            deviceHubManager.DevicesLoaded += DeviceHubManagerOnDevicesLoaded;
            session.MergedCallHub.MergedCallsChanged += MergedCallHubOnMergedCallsChanged;
        }

        public event EventHandler CallHistoryChanged;

        public CallHistoryItemModel[] CallHistory => _callHistory;

        public CallHistoryItemModel[] MissedCalls => _callHistory.Where(w => w.Direction == CallDirection.Incoming && !w.IsAnswered).ToArray();

        public async Task RefreshCallHistory()
        {
            var features = _session.DeviceHub.AllDevices
                .Select(s => s.GetFeature(FeatureType.CallHistory) as ICallHistoryFeature)
                .Where(w => w != null);
            var items = await Task.WhenAll(features.Select(FetchCallHistory));
            _callHistory = items.SelectMany(s => s)
                .Select(CallHistoryItemModel.FromCallHistoryItem)
                .OrderByDescending(o => o.StartTimeUtc)
                .ToArray();
            CallHistoryChanged?.Invoke(this, System.EventArgs.Empty);
        }

        // One device failing to answer leaves the others' history in place.
        private static async Task<Common.Device.CallHistoryItem[]> FetchCallHistory(ICallHistoryFeature feature)
        {
            try
            {
                return (await feature.FetchCallHistory()).ToArrayWithNullCheck();
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                return new Common.Device.CallHistoryItem[0];
            }
        }

        private void DeviceHubManagerOnDevicesLoaded(object sender, System.EventArgs e)
        {
            Refresh();
        }

        // A merged call that left the hub has finished: devices record a call in their history as it leaves.
        private void MergedCallHubOnMergedCallsChanged(object sender, System.EventArgs e)
        {
            var active = _session.MergedCallHub.MergedCalls.Select(s => s.UniqueId).ToSet();
            bool finished;
            lock (_lock)
            {
                finished = _activeCalls.Any(a => !active.Contains(a));
                _activeCalls = active;
            }

            if (finished)
                Refresh();
        }

        private void Refresh()
        {
            Task.Run(async () =>
            {
                try
                {
                    await RefreshCallHistory();
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                }
            });
        }
    }
}
