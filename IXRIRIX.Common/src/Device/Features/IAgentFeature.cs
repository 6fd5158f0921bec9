/*
 * Declares a device's agent feature. It fetches call centers and their agents, reads and changes
 * the agent state, and monitors or joins call centers. It also chooses the outgoing number, either
 * a given one or the default. Agent state, call center info and outgoing number id changes are
 * reported through events.
 */
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.EventArgs;


namespace IXRIRIX.Common.Device.Features {
    public interface IAgentFeature : IFeature {
        Task<AgentInfo[]> FetchAgents(CallCenter callCenter);
        Task<CallCenter[]> FetchCallCenters();
        AgentData AgentData { get; }
        AgentStatePair AgentState { get; }
        AgentStateInfo[] SupportedAgentStates { get; }
        BreakReasonInfo[] BreakReasons { get; }
        Task ChangeState(AgentStatePair agentState);
        Task Monitor(CallCenter callCenter);
        Task Unmonitor(CallCenter callCenter);
        Task Join(CallCenter callCenter);
        Task Unjoin(CallCenter callCenter);
        Task RequestAssistance();
        string OutgoingNumberId { get; }
        event System.EventHandler<AgentStateChangedEventArgs> AgentStateChanged;
        event System.EventHandler<CallCenterInfoEventArgs> CallCenterInfo;
        /// <summary>
        /// Uses the plain EventHandler, so it carries no data; handlers read OutgoingNumberId for
        /// the new value.
        /// </summary>
        event System.EventHandler OutgoingNumberIdChanged;
        Task SetOutgoingNumber(OutgoingNumber outgoingNumber);
        Task SetDefaultOutgoingNumber();
    }
}
