using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Consts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Utils;
using IXRIRIX.Domain.EventArgs;
using IXRIRIX.Domain.Models;
using Nito.AsyncEx;

namespace IXRIRIX.Domain.Managers
{
    /// <summary>
    /// Drives the agent feature of the first device that has one: agent state, call centres (kept
    /// monitored for their info) and outgoing numbers. Reloads whenever a device comes or goes or
    /// its readiness changes.
    /// </summary>
    public class AgentManager : IAgentManager
    {
        private readonly UcSession _session;
        private readonly ConcurrentDictionary<string, Bundle> _callCenterInfos = new ConcurrentDictionary<string, Bundle>();
        private readonly AsyncLock _reloadLock = new AsyncLock();
        private IAgentFeature _feature;
        private CallCenter[] _callCenters = new CallCenter[0];
        private CallCenterModel[] _callCenterModels = new CallCenterModel[0];

        public AgentManager(UcSession session)
        {
            _session = session;
            session.DeviceHub.DeviceAdded += DeviceHubOnDevicesChanged;
            session.DeviceHub.DeviceRemoved += DeviceHubOnDevicesChanged;
            session.DeviceHub.DeviceReadyChanged += DeviceHubOnDeviceReadyChanged;
        }

        public event EventHandler OutgoingNumberIdChanged;
        public event EventHandler AgentStateChanged;
        public event EventHandler<CallCenterInfoChangedEventArgs> CallCenterInfoChanged;
        public event EventHandler Reloaded;

        public string OutgoingNumberId => _feature?.OutgoingNumberId;

        public AgentStateInfoModel[] SupportedAgentStates => _feature?.SupportedAgentStates.ToEnumerableWithNullCheck().Select(s => new AgentStateInfoModel(s)).ToArray() ?? new AgentStateInfoModel[0];

        public BreakReasonInfoModel[] SupportedBreakReasons => _feature?.BreakReasons.ToEnumerableWithNullCheck().Select(s => new BreakReasonInfoModel(s)).ToArray() ?? new BreakReasonInfoModel[0];

        public AgentStatePair AgentState => _feature?.AgentState ?? AgentStatePair.Unknown;

        public DateTime? LastAgentStateChangedTime { get; private set; }

        public CallCenterModel[] CallCenters => _callCenterModels;

        public OutgoingNumberModel[] OutgoingNumbers => _callCenterModels.SelectMany(s => s.OutgoingNumbers).ToArray();

        public Bundle GetCallCenterInfo(string callCenterId) => _callCenterInfos.GetValueOrDefault(callCenterId);

        public CallCenterModel FindCallCenterById(string id) => _callCenterModels.FirstOrDefault(f => f.Id == id);

        public Task SetOutgoingNumber(OutgoingNumberModel on)
        {
            var number = _callCenters.SelectMany(s => s.OutgoingNumbers.ToEnumerableWithNullCheck())
                .FirstOrDefault(f => f.Id == on.Id && f.CallCenter.Id == on.CallCenter?.Id);
            if (number == null)
                throw new InvalidOperationException($"Unknown outgoing number {on.Id}");
            return number.SetOutgoingNumber();
        }

        public Task SetDefaultOutgoingNumber() => Feature.SetDefaultOutgoingNumber();

        public Task Join(string callCenterId, bool join)
        {
            var callCenter = _callCenters.FirstOrDefault(f => f.Id == callCenterId)
                             ?? throw new InvalidOperationException($"Unknown call center {callCenterId}");
            return join ? callCenter.Join() : callCenter.Unjoin();
        }

        public Task RequestAssistance() => Feature.RequestAssistance();

        public Task ChangeState(AgentStatePair agentState) => Feature.ChangeState(agentState);

        // With automatic number presentation on, picks the number of the dialled area (SameAreaCode)
        // or the first one (FirstInLine), else the configured default, else the user's own number.
        public Task SetOutgoingNumberAutomatically(PreparedNumber numberToDial)
        {
            var numbers = OutgoingNumbers;
            if (_feature == null || numberToDial == null || !numbers.Any())
                return Task.CompletedTask;

            var items = _session.GetConfigurationBlob().Items;
            if (!items.GetValueOrDefault(ConfigurationItems.AutoNumberPresentationEnabled).ToSafe(DefaultValues.ConfigurationItems.AutoNumberPresentationEnabled))
                return Task.CompletedTask;

            var mode = items.GetValueOrDefault(ConfigurationItems.AutoNumberMatchingMode).ToSafeEnum(DefaultValues.ConfigurationItems.AutoNumberMatchingMode);
            OutgoingNumberModel match;
            if (mode == AutoNumberMatching.SameAreaCode)
            {
                var area = _session.DeviceHub.Area;
                var target = AreaProvider.Default.CreateNumber(numberToDial.DialString, area)?.Area;
                match = target == null || target.Id == 0
                    ? null
                    : numbers.FirstOrDefault(f => f.PhoneNumber != null && AreaProvider.Default.CreateNumber(f.PhoneNumber.DialString, area)?.Area?.Id == target.Id);
            }
            else
            {
                match = numbers.First();
            }

            var defaultId = items.GetValueOrDefault(ConfigurationItems.DefaultAutoNumberId);
            match = match ?? numbers.FirstOrDefault(f => f.Id == defaultId);
            return match != null ? SetOutgoingNumber(match) : SetDefaultOutgoingNumber();
        }

        private IAgentFeature Feature => _feature ?? throw new InvalidOperationException("No agent feature");

        private void DeviceHubOnDevicesChanged(object sender, DeviceLoadedEventArgs e) => ScheduleReload();

        private void DeviceHubOnDeviceReadyChanged(object sender, DeviceReadyChangedEventArgs e) => ScheduleReload();

        private void ScheduleReload()
        {
            Task.Run(async () =>
            {
                try
                {
                    await Reload();
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                }
            });
        }

        private async Task Reload()
        {
            using (await _reloadLock.LockAsync())
            {
                var feature = _session.DeviceHub.AllDevices.Select(s => s.GetFeature(FeatureType.Agent) as IAgentFeature).FirstOrDefault(f => f != null);
                if (feature != _feature)
                {
                    if (_feature != null)
                    {
                        _feature.AgentStateChanged -= FeatureOnAgentStateChanged;
                        _feature.CallCenterInfo -= FeatureOnCallCenterInfo;
                        _feature.OutgoingNumberIdChanged -= FeatureOnOutgoingNumberIdChanged;
                    }
                    _feature = feature;
                    _callCenterInfos.Clear();
                    if (feature != null)
                    {
                        feature.AgentStateChanged += FeatureOnAgentStateChanged;
                        feature.CallCenterInfo += FeatureOnCallCenterInfo;
                        feature.OutgoingNumberIdChanged += FeatureOnOutgoingNumberIdChanged;
                    }
                }

                var callCenters = new CallCenter[0];
                var models = new CallCenterModel[0];
                if (feature != null && feature.Device.IsReady)
                {
                    callCenters = (await feature.FetchCallCenters()).ToArrayWithNullCheck();
                    models = await Task.WhenAll(callCenters.Select(async s => CallCenterModel.FromCallCenter(s, await FetchAgents(feature, s))));
                    await Task.WhenAll(callCenters.Select(s => TaskUtils.WaitSilent(s.Monitor)));
                }

                _callCenters = callCenters;
                _callCenterModels = models;
            }

            Reloaded?.Invoke(this, System.EventArgs.Empty);
            AgentStateChanged?.Invoke(this, System.EventArgs.Empty);
            OutgoingNumberIdChanged?.Invoke(this, System.EventArgs.Empty);
        }

        private static async Task<AgentInfo[]> FetchAgents(IAgentFeature feature, CallCenter callCenter)
        {
            try
            {
                return await feature.FetchAgents(callCenter);
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                return null;
            }
        }

        private void FeatureOnAgentStateChanged(object sender, AgentStateChangedEventArgs e)
        {
            LastAgentStateChangedTime = DateTime.Now;
            AgentStateChanged?.Invoke(this, System.EventArgs.Empty);
        }

        private void FeatureOnCallCenterInfo(object sender, CallCenterInfoEventArgs e)
        {
            _callCenterInfos[e.CallCenterId] = e.Info;
            CallCenterInfoChanged?.Invoke(this, new CallCenterInfoChangedEventArgs(e.CallCenterId, e.Info));
        }

        private void FeatureOnOutgoingNumberIdChanged(object sender, System.EventArgs e)
        {
            OutgoingNumberIdChanged?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
