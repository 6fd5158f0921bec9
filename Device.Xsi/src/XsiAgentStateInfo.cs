/*
 * Agent state that also keeps the XSI state it was built from.
 */
namespace Device.Xsi
{
	using Client;

	public class XsiAgentStateInfo : IXRIRIX.Common.Device.AgentStateInfo
	{
		public XsiAgentStateInfo(AgentState xsiState, IXRIRIX.Common.AgentState value, string description = null) : base(value, description)
		{
			XsiState = xsiState;
		}

		public AgentState XsiState { get; }
	}
}
