/*
 * Event data carrying an AgentStatePair, set by the constructor and read-only afterwards.
 */
using System;
using IXRIRIX.Common.Core;

namespace IXRIRIX.Common.EventArgs
{
	public class AgentStateChangedEventArgs : System.EventArgs
	{
		public AgentStatePair AgentState { get; }

		public AgentStateChangedEventArgs(AgentStatePair agentState)
		{
			this.AgentState = agentState;
		}
	}
}
