/*
 * Tracks calls reported in call lists, giving each call a local integer id and sorting every new
 * list into added, updated and removed calls. Update(IEnumerable) compares the incoming list with
 * a dictionary keyed by the call's string id. An unseen id gets a fresh counter value, unless
 * GetPendingId has reserved an id. In that case the first unseen call takes the reserved id and is
 * reported as updated with all changes. Calls absent from the list are marked Completed but kept,
 * and Remove later deletes them by local id.
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Extensibility.Pipes.DTO;
using IXRIRIX.Common.Extensions;

#nullable disable

namespace IXRIRIX.Common.Extensibility.Pipes;

public class SimpleTapiCalls
{
  private readonly Dictionary<string, Call> _items = [];

  /// <summary>
  /// Shared by fresh calls and pending reservations, so local ids do not repeat within one
  /// instance.
  /// </summary>
  private int _id;

  public int PendingCallId = int.MinValue;
  public int PendingSystemId { get; set; } = int.MinValue;

  public Call this[string key] => _items.GetValueOrDefault(key);

  public Call this[int i] => _items.Values.FirstOrDefault(f => f.MyTapiId == i);

  public void Update(Call c) => _items[c.Dto.Id] = c;

  public Result Update(IEnumerable<CallsResponseDto.CallDto> calls)
  {
    // Let's assume all calls to disappear and decide after below
    var toRemove = _items.Keys.ToSet();

    List<Call> added = [];
    List<Call> updated = [];
    List<Call> removed = [];

    foreach (var cl in calls)
    {
      toRemove.Remove(cl.Id);

      if (!_items.TryGetValue(cl.Id, out var call))
      {
        // Only the first unseen call in a list consumes the reserved id, because it is reset
        // below; later unseen calls take the counter branch.
        if (PendingCallId != int.MinValue)
        {
          var c = new Call(PendingCallId, PendingSystemId, cl) { Changes = CallChange.All };

          _items.Add(cl.Id, c);
          updated.Add(c);
          PendingCallId = int.MinValue;
          PendingSystemId = int.MinValue;
        }
        else
        {
          var c = new Call(++_id, 0, cl);
          _items.Add(cl.Id, c);
          added.Add(c);
        }
      }
      else
      {
        var changes = CallChange.None;
        if (call.Dto.CallerTel != cl.CallerTel) changes |= CallChange.CallerTel;
        if (call.Dto.CalledTel != cl.CalledTel) changes |= CallChange.CalledTel;
        if (call.Dto.Direction != cl.Direction) changes |= CallChange.Direction;

        var c = new Call(call.MyTapiId, call.SystemTapiId, cl);
        c.Changes = changes;
        // Keeps the previous state so consumers can compare it with the new Dto's CallState.
        c.LastCallState = call.Dto.CallState;

        _items[cl.Id] = c;
        updated.Add(c);
      }
    }

    foreach (var id in toRemove)
    {
      // Skips calls already completed, so each disappearance is reported once; the entry stays
      // until Remove is called.
      if (!_items.TryGetValue(id, out var value) || value.Completed) continue;

      removed.Add(value);
      value.Completed = true;
    }

    return new Result
    {
      Added = added.ToArray(),
      Updated = updated.ToArray(),
      Removed = removed.ToArray()
    };
  }

  public void Remove(int tapiCallId) => _items.RemoveWhere(r => r.Value.MyTapiId == tapiCallId);

  public int GetPendingId()
  {
    // With _id at 3, the first call reserves 4, and repeated calls return 4 until a list consumes
    // it.
    if (PendingCallId != int.MinValue) return PendingCallId;
    PendingCallId = ++_id;

    return PendingCallId;
  }

  /// <summary>
  /// Builds an outgoing placeholder without storing it in the dictionary.
  /// </summary>
  public Call GetPendingCall(int hCall, int pendingSystemId) => new(hCall, pendingSystemId, new CallsResponseDto.CallDto
  {
    Direction = CallDirection.Outgoing
  });

  public class Call
  {
    internal Call(int tapiId, int systemTapiId, CallsResponseDto.CallDto dto)
    {
      MyTapiId = tapiId;
      SystemTapiId = systemTapiId;
      Dto = dto;
      LastCallState = CallState.None;
    }

    public int MyTapiId { get; }
    public int SystemTapiId { get; set; }
    public bool Completed { get; set; }
    public CallChange Changes { get; set; }
    public CallState LastCallState { get; set; }
    public CallsResponseDto.CallDto Dto { get; }
  }

  public class Result
  {
    public Call[] Added { get; internal set; }
    public Call[] Updated { get; internal set; }
    public Call[] Removed { get; internal set; }
  }

  [System.Flags]
  public enum CallChange
  {
    None = 0,
    CallerTel = 1,
    CalledTel = 2,
    Direction = 4,
    /// <summary>
    /// Set on a call that takes over a pending id, since there is no earlier entry to compare it
    /// with.
    /// </summary>
    All = CallerTel | CalledTel | Direction
  }
}
