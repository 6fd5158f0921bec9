/*
 * Wraps a device-level agent record as a domain model tied to the call center model that owns it,
 * taking its agent id and self flag at construction.
 */
using IXRIRIX.Common.Device;

namespace IXRIRIX.Domain.Models
{
  public class AgentInfoModel
  {
    public AgentInfoModel(CallCenterModel callCenter, AgentInfo s)
    {
      this.CallCenter = callCenter;
      this.AgentId = s.AgentId;
      this.IsSelf = s.IsSelf;
    }

    public CallCenterModel CallCenter { get; }

    public string AgentId { get; }

    public bool IsSelf { get; }

    public static AgentInfoModel FromAgentInfo(CallCenterModel callCenter, AgentInfo s)
    {
      return new AgentInfoModel(callCenter, s);
    }
  }
}
