/*
 * Immutable value that pairs an agent state with the break reason id that goes with it. Two pairs
 * with the same state and the same reason are equal.
 */
namespace IXRIRIX.Common.Core
{
    public struct AgentStatePair
    {
        public static AgentStatePair Unknown { get; } = new AgentStatePair(AgentState.Unknown);

        public AgentState AgentState { get; }
        public string BreakReasonId { get; }

        public AgentStatePair(AgentState agentState, string breakReasonId = null)
        {
            this.AgentState = agentState;
            this.BreakReasonId = breakReasonId;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is AgentStatePair))
                return false;
            var other = (AgentStatePair) obj;
            return other.AgentState == this.AgentState && other.BreakReasonId == this.BreakReasonId;
        }

        /// <summary>
        /// Combines the state hash and the reason hash with multipliers 17 and 23. A null reason
        /// adds 0, which matches Equals treating two null reasons as equal.
        /// </summary>
        public override int GetHashCode() => unchecked((17 * 23 + this.AgentState.GetHashCode()) * 23 + (this.BreakReasonId?.GetHashCode() ?? 0));
        public override string ToString() => $"{this.AgentState} [{this.BreakReasonId ?? "N/A"}]";
    }
}
