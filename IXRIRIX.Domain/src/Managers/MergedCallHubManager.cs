/*
 * Wraps the session's MergedCallHub for the domain layer. Call commands pass straight through to
 * the hub, while the manager keeps its own table of custom call actions keyed by action id.
 * Whenever the hub reports that its calls changed, the manager logs an analytics event for each
 * disconnected call, then drops every custom action whose call the hub no longer knows and raises
 * CustomCallActionsChanged if any were dropped. Outgoing calls first let the agent manager pick
 * the outgoing number, then dial.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Core;
using IXRIRIX.Domain.EventArgs;
using IXRIRIX.Domain.Models;
using System.Collections.Concurrent;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Domain.Managers
{
    public class MergedCallHubManager : IMergedCallHubManager
    {
        private readonly IAgentManager _agentManager;
        public event EventHandler CustomCallActionsChanged;

        /// <summary>
        /// Keyed by ActionId, so storing an action whose id already exists replaces the earlier
        /// one.
        /// </summary>
        private readonly ConcurrentDictionary<string, CustomCallActionModel> _customActions = new ConcurrentDictionary<string, CustomCallActionModel>();
        public MergedCallHubManager(UcSession session, IAgentManager agentManager)
        {
            _agentManager = agentManager;
            MergedCallHub = session.MergedCallHub;
            // Each hub change from here on triggers analytics tracking and the pruning of stale
            // custom actions.
            MergedCallHub.MergedCallsChanged += MergedCallHubOnMergedCallsChanged;
        }
      
        public void RemoveCustomCallAction(string actionId)
        {
            // The change event fires only when an action with that id was present; removing an
            // unknown id raises nothing.
            if (_customActions.TryRemove(actionId, out var _)) CustomCallActionsChanged?.Invoke(this, System.EventArgs.Empty);
        }

        public CustomCallActionModel[] GetCustomCallActions(MergedCallModel mergedCall = null)
        {
            // A null call returns every action; otherwise only actions whose call id matches the
            // given call's UniqueId.
            return _customActions.Values.Where(w => mergedCall == null || w.MergedCallId == mergedCall.UniqueId).ToArray();
        }

        public void UpdateCustomCallAction(CustomCallActionModel action)
        {
            // Adds or replaces by ActionId and raises CustomCallActionsChanged every time, even
            // when the stored action is unchanged.
            _customActions[action.ActionId] = action;
            CustomCallActionsChanged?.Invoke(this, System.EventArgs.Empty);
        }

        private void ClearCustomCallActions()
        {
            bool raise = false;
            // Iterates a snapshot array so entries can be removed from the dictionary inside the
            // loop. The event is raised once at the end, not once per removed action. Example:
            // with actions for calls X and Y and only Y still in the hub, X's action is removed,
            // Y's stays, and one event fires.
            foreach (var action in _customActions.Values.ToArray())
            {
                // Actions are matched by the hub's unique id here, as GetCustomCallActions
                // compares against the call's UniqueId.
                if (MergedCallHub.GetCallByUniqueId(action.MergedCallId) == null)
                {
                    _customActions.TryRemove(action.ActionId, out _);
                    raise = true;
                }
            }
            if (raise) CustomCallActionsChanged?.Invoke(this, System.EventArgs.Empty);
        }

        private void MergedCallHubOnMergedCallsChanged(object sender, System.EventArgs e)
        {
            // Each disconnected call still listed counts as Call.Inbound when incoming and as
            // Call.Outbound for any other direction. Pruning of custom actions runs after this
            // tracking.
            foreach (var terminatedCall in MergedCallHub.MergedCalls.Where(w => w.CallState == CallState.Disconnected))
                Analyst.Current.TrackEvent(terminatedCall.Direction == CallDirection.Incoming ? "Call.Inbound" : "Call.Outbound");
            ClearCustomCallActions();
        }

        public MergedCallHub MergedCallHub { get; }
        public bool CanMakeCall => MergedCallHub.CanMakeCall;
        public async Task<MergedCallModel> MakeCall(PreparedNumber tel, string origin = null)
        {
            // The outgoing number is set and awaited before dialing, so the hub places the call
            // with the number already chosen for tel. If that step throws, no call is made.
            await _agentManager.SetOutgoingNumberAutomatically(tel);
            return await MergedCallHub.MakeCall(tel, origin);
        }

        /// <summary>
        /// From here down, each method forwards to the hub with the same arguments and returns its
        /// task unchanged, touching no state in this manager.
        /// </summary>
        public Task Answer(MergedCallModel call)
        {
            return MergedCallHub.Answer(call);
        }

        public Task Hangup(MergedCallModel call)
        {
            return MergedCallHub.Hangup(call);
        }

        public Task Unhold(MergedCallModel call)
        {
            return MergedCallHub.Unhold(call);
        }

        public Task Hold(MergedCallModel call)
        {
            return MergedCallHub.Hold(call);
        }

        public Task Mute(MergedCallModel call)
        {
            return MergedCallHub.Mute(call);
        }

        public Task Unmute(MergedCallModel call)
        {
            return MergedCallHub.Unmute(call);
        }

        public Task RecordSuspend(MergedCallModel call)
        {
            return MergedCallHub.RecordSuspend(call);
        }

        public Task RecordResume(MergedCallModel call)
        {
            return MergedCallHub.RecordResume(call);
        }

        public Task TransferBlind(MergedCallModel call, string tel)
        {
            return MergedCallHub.TransferBlind(call, tel);
        }

        public Task TransferVm(MergedCallModel call, string tel)
        {
            return MergedCallHub.TransferVm(call, tel);
        }

        public Task SendDigits(MergedCallModel call, string dtmf)
        {
            return MergedCallHub.SendDigits(call, dtmf);
        }

        public Task TransferConsult(MergedCallModel call, string tel)
        {
            return MergedCallHub.TransferConsult(call, tel);
        }

        public Task TransferComplete(MergedCallModel call)
        {
            return MergedCallHub.TransferComplete(call);
        }

        public Task Conference(MergedCallModel call)
        {
            return MergedCallHub.Conference(call);
        }

        public Task ConferenceStart(MergedCallModel mergedCall, string tel)
        {
            return MergedCallHub.ConferenceStart(mergedCall, tel);
        }

        public Task TransferCancel(MergedCallModel call)
        {
            return MergedCallHub.TransferCancel(call);
        }

        public Task Deflect(MergedCallModel call, string tel)
        {
            return MergedCallHub.Deflect(call, tel);
        }

        public Task SetOutcome(string outcome, MergedCallModel call = null)
        {
            return MergedCallHub.SetOutcome(outcome, call);
        }

        public Task PickupCall(string tel)
        {
            return MergedCallHub.PickupCall(tel);
        }

        public Task HoldAllCalls()
        {
            return MergedCallHub.HoldAllCalls();
        }

        public Task UnholdAllCalls()
        {
            return MergedCallHub.UnholdAllCalls();
        }
    }
}
