/*
 * Event data carrying one AgentData instance, set once in the constructor.
 */
using System;
using IXRIRIX.Common.Device;

namespace IXRIRIX.Common.EventArgs
{
	public class AgentDataChangedEventArgs : System.EventArgs
	{
		public AgentDataChangedEventArgs(AgentData agentData)
			=> AgentData = agentData;

		public AgentData AgentData { get; }
	}
}
