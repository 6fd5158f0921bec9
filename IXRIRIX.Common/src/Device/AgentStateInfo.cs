/*
 * Immutable pairing of an agent state with its description.
 */
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Device
{
  public class AgentStateInfo
  {
    public AgentStateInfo(AgentState state, string description = null)
    {
      State = state;
      // A null description falls back to the state's GetDescription result, while an empty string
      // is kept as given.
      Description = description ?? state.GetDescription();
    }

    public AgentState State { get; }

    public string Description { get; }
  }
}
