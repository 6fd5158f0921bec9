/*
 * Contract for a call-center agent: outgoing number choice, agent states and break reasons,
 * call-center membership and info, with change events alongside.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Misc;
using IXRIRIX.Domain.EventArgs;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.Managers
{
    public interface IAgentManager
    {
        string OutgoingNumberId { get; }
        event EventHandler OutgoingNumberIdChanged;

        AgentStateInfoModel[] SupportedAgentStates { get; }
        BreakReasonInfoModel[] SupportedBreakReasons { get; }

        /// <summary>
        /// AgentStatePair is both read here and passed to ChangeState; AgentStateChanged signals
        /// updates, and LastAgentStateChangedTime is nullable, so it may hold no time.
        /// </summary>
        AgentStatePair AgentState { get; }
        DateTime? LastAgentStateChangedTime { get; }
        
        event EventHandler AgentStateChanged;

        Bundle GetCallCenterInfo(string callCenterId);
        event EventHandler<CallCenterInfoChangedEventArgs> CallCenterInfoChanged;

        CallCenterModel FindCallCenterById(string id);
        CallCenterModel[] CallCenters { get; }
        OutgoingNumberModel[] OutgoingNumbers { get; }

        event EventHandler Reloaded;

        Task SetOutgoingNumber(OutgoingNumberModel on);

        Task Join(string callCenterId, bool join);

        Task RequestAssistance();

        Task ChangeState(AgentStatePair agentState);

        Task SetDefaultOutgoingNumber();

        Task SetOutgoingNumberAutomatically(PreparedNumber numberToDial);
    }
}
