/*
 * Builds a read-only domain snapshot of a call center. Scalar fields are taken directly, and its
 * outgoing numbers, outcomes, supervisors and optional agent list are each mapped to their own
 * model types. Outgoing numbers, outcomes and agents receive this instance as their parent, which
 * is why they are built inside the constructor.
 */
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Domain.Models
{
  public class CallCenterModel
  {
    public static CallCenterModel FromCallCenter(CallCenter cc, AgentInfo[] agents = null)
    {
      return new CallCenterModel(cc, agents);
    }

    private CallCenterModel(CallCenter callCenter, AgentInfo[] agents = null)
    {
      this.Id = callCenter.Id;
      this.Extension = callCenter.Extension;
      this.PhoneNumber = callCenter.PhoneNumber;
      this.Name = callCenter.Name;
      this.Level = callCenter.Level;
      this.OutgoingNumbers = callCenter.OutgoingNumbers.ToEnumerableWithNullCheck().Select(s => OutgoingNumberModel.FromOutgoingNumber(this, s)).ToArray();
      var defaultOutcome = callCenter.DefaultOutcome?.Id;
      // The default outcome is matched by id, not by reference; when DefaultOutcome is null, the
      // id compared against is null.
      this.Outcomes = callCenter.Outcomes.ToEnumerableWithNullCheck().Select(s => OutcomeModel.FromOutcome(this, s, defaultOutcome == s.Id)).ToArray();
      this.Supervisors = callCenter.Supervisors.ToEnumerableWithNullCheck().Select(s => ContactModel.FromContact(s)).ToArray();
      // The agent list is optional, and the factory passes null when the caller gives none.
      this.Agents = agents.ToEnumerableWithNullCheck().Select(s => AgentInfoModel.FromAgentInfo(this, s)).ToArray();
    }

    public CallCenterLevel Level { get; }

    public ContactModel[] Supervisors { get; }

    public AgentInfoModel[] Agents { get; }

    public OutcomeModel[] Outcomes { get; }

    public OutgoingNumberModel[] OutgoingNumbers { get; }

    public string PhoneNumber { get; }

    public string Id { get; }

    public string Name { get; }

    public string Extension { get; }
  }
}
