/*
 * Base for device features that track an agent's call-center state: it holds the current agent
 * state and outgoing number id, raising an event only when either changes, and records which call
 * centers are monitored. Monitor and Unmonitor run one at a time per call-center id and pass the
 * device-specific work to InnerMonitor and InnerUnmonitor. When the device becomes ready, the
 * recorded call centers are cleared and each is asked to monitor again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;

namespace IXRIRIX.Common.Device.Features
{
    public abstract class AgentFeature<T> : Feature<T>, IAgentFeature
        where T : IDevice
    {
        /// <summary>
        /// Holds call centers whose InnerMonitor completed; membership uses CallCenter equality,
        /// while locking uses its Id.
        /// </summary>
        private readonly ConcurrentHashSet<CallCenter> _monitoredCallCenters = new ConcurrentHashSet<CallCenter>();

        /// <summary>
        /// Keyed by call-center id in Monitor and Unmonitor, so concurrent calls for the same id
        /// wait for each other.
        /// </summary>
        private readonly AsyncDuplicateLock _monitorLock = new AsyncDuplicateLock();
        /// <summary>
        /// Starts as Unknown, so the first assignment of any other state raises AgentStateChanged.
        /// </summary>
        private AgentStatePair _agentState = AgentStatePair.Unknown;
        private string _outgoingNumberId;

        protected AgentFeature(T device) : base(device)
        {
        }

        public AgentData AgentData { get; protected set; }

        public AgentStatePair AgentState
        {
            get { return _agentState; }
            protected set
            {
                // Static Equals tolerates a null current value; assigning an equal state raises
                // nothing.
                if (!Equals(_agentState, value))
                {
                    _agentState = value;
                    AgentStateChanged.Raise(this, new AgentStateChangedEventArgs(value));
                }
            }
        }

        /// <summary>
        /// Allocates a new empty array on each read unless a subclass overrides it.
        /// </summary>
        public virtual AgentStateInfo[] SupportedAgentStates => new AgentStateInfo[0];

        public BreakReasonInfo[] BreakReasons { get; protected set; }

        public string OutgoingNumberId
        {
            get { return _outgoingNumberId; }
            set
            {
                // Ordinal string comparison; assigning null when the value is already null raises
                // no event.
                if (value != _outgoingNumberId)
                {
                    _outgoingNumberId = value;
                    RaiseOutgoingNumberIdChanged();
                }
            }
        }

        public async Task Monitor(CallCenter callCenter)
        {
            using (await _monitorLock.LockAsync(callCenter.Id))
            {
                // Returns without calling InnerMonitor again for a call center that is already
                // recorded.
                if (_monitoredCallCenters.Contains(callCenter))
                    return;
                await InnerMonitor(callCenter);
                // Recorded only after InnerMonitor succeeds, so if it throws, a later Monitor call
                // retries.
                _monitoredCallCenters.Add(callCenter);
            }
        }

        public async Task Unmonitor(CallCenter callCenter)
        {
            using (await _monitorLock.LockAsync(callCenter.Id))
            {
                try
                {
                    if (_monitoredCallCenters.Contains(callCenter))
                        await InnerUnmonitor(callCenter);
                }
                finally
                {
                    // Removed in finally, so the call center is forgotten even when InnerUnmonitor
                    // throws, and RestoreMonitors will not include it.
                    _monitoredCallCenters.Remove(callCenter);
                }
            }
        }

        public abstract Task<CallCenter[]> FetchCallCenters();
        public abstract Task ChangeState(AgentStatePair agentState);
        public abstract Task Join(CallCenter callCenter);
        public abstract Task Unjoin(CallCenter callCenter);
        public abstract Task RequestAssistance();
        public abstract Task SetOutgoingNumber(OutgoingNumber outgoingNumber);
        public abstract Task SetDefaultOutgoingNumber();
        protected abstract Task InnerMonitor(CallCenter callCenter);
        protected abstract Task InnerUnmonitor(CallCenter callCenter);
        public event EventHandler<AgentStateChangedEventArgs> AgentStateChanged;
        public event EventHandler<CallCenterInfoEventArgs> CallCenterInfo;
        public event EventHandler OutgoingNumberIdChanged;

        protected void RaiseOutgoingNumberIdChanged()
        {
            OutgoingNumberIdChanged.Raise(this);
        }

        protected void RaiseCallCenterInfo(CallCenterInfoEventArgs args)
        {
            CallCenterInfo.Raise(this, args);
        }

        private Task RestoreMonitors()
        {
            // Takes a snapshot before clearing, then runs each call center's own Monitor
            // concurrently; WhenAll faults if any of them throws.
            var list = _monitoredCallCenters.ToList();
            _monitoredCallCenters.Clear();
            return Task.WhenAll(list.Select(s => s.Monitor()));
        }

        /// <summary>
        /// async void event handler: an exception from RestoreMonitors is logged here, as the
        /// caller that raised ReadyChanged cannot observe it.
        /// </summary>
        protected override async void OnDeviceReadyChanged(object sender, ReadyChangedEventArgs e)
        {
            base.OnDeviceReadyChanged(sender, e);
            // Only the change to ready restores monitors; losing readiness does nothing here.
            if (e.IsReady)
            {
                try
                {
                    await RestoreMonitors();
                }
                catch (Exception ex)
                {
                    Logging.Logger.Exception(ex);
                }
            }
        }

        public abstract Task<AgentInfo[]> FetchAgents(CallCenter callCenter);
    }
}
