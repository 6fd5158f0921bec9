/*
 * Captures a device call as a serializable snapshot. FromCall takes its host, device, direction,
 * actions, start time, state history and AORs, and derives an answered flag and a unique id.
 * Device type, device id and host id are excluded from JSON, so only UniqueId carries the device
 * and host identity in serialized form.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Misc;
using IXRIRIX.Domain.Misc;

namespace IXRIRIX.Domain.Models
{
  [Serializable]
  public class CallModel
  {
    [JsonConstructor]
    public CallModel()
    {
    }

    public static string CreateUniqueId(Call call)
    {
      return UniqueIdObj.Create().Add("DeviceId", call.Parent.Device.Id).Add("HostId", call.HostId).Serialize();
    }

    private CallModel(Call call)
    {
      // A call counts as answered if any recorded state was Connected or Conferenced, even if it
      // later disconnected.
      this.IsAnswered = call.CallStateHistory.Any(s => s.State == CallState.Connected || s.State == CallState.Conferenced);
      this.HostId = call.HostId;
      this.DeviceId = call.Parent.Device.Id;
      this.DeviceType = call.Parent.Device.DeviceType;
      this.Actions = call.Actions;
      this.Direction = call.Direction;
      this.StartTimeUtc = call.StartTimeUtc;
      // ToArray builds a new array, so later additions to the call's history do not change this
      // snapshot.
      this.CallStateHistory = call.CallStateHistory.ToArray();
      this.Aors = call.AorsOrDefault.ToArray();
      this.UniqueId = CreateUniqueId(call);
    }

    public string[] Aors { get; set; }

    public bool IsAnswered { get; }

    public CallStateHistoryItem[] CallStateHistory { get; set; }

    public DateTime StartTimeUtc { get; }

    public CallDirection Direction { get; }

    public CallAction Actions { get; }

    public string UniqueId { get; }

    [JsonIgnore]
    public DeviceType DeviceType { get; }

    [JsonIgnore]
    public string DeviceId { get; }

    [JsonIgnore]
    public string HostId { get; }

    public static CallModel FromCall(Call call)
    {
      return new CallModel(call);
    }
  }
}
