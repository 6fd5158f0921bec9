/*
 * Holds an agent state record together with its state and description, which are read from it once
 * at construction into get-only properties.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Device;

namespace IXRIRIX.Domain.Models
{
  public class AgentStateInfoModel
  {
    public AgentStateInfo Info { get; }

    public AgentStateInfoModel(AgentStateInfo info)
    {
      Info = info;
      this.State = info.State;
      this.Description = info.Description;
    }

    public string Description { get; }

    public AgentState State { get; }
  }
}
