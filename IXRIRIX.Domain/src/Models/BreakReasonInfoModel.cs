/*
 * Takes a break reason's id and description into a read-only domain model at construction.
 */
using IXRIRIX.Common.Device;

namespace IXRIRIX.Domain.Models
{
  public class BreakReasonInfoModel
  {
    public BreakReasonInfoModel(BreakReasonInfo breakReason)
    {
      this.Id = breakReason.Id;
      this.Description = breakReason.Description;
    }

    public string Id { get; }

    public string Description { get; }
  }
}
