/*
 * Turns a device call history record into a serializable call source model for a finished call.
 * The constructor takes timing, direction and answer data and maps both contacts. Computed members
 * then pick the remote party by direction and report the entry as disconnected and completed, with
 * no custom data.
 */
using System;
using System.Collections.Generic;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;

namespace IXRIRIX.Domain.Models
{
  [Serializable]
  public class CallHistoryItemModel : ICallSourceModel
  {
    public static CallHistoryItemModel FromCallHistoryItem(CallHistoryItem item)
    {
      return new CallHistoryItemModel(item);
    }

    private CallHistoryItemModel(CallHistoryItem item)
    {
      this.Id = item.Id;
      this.StartTimeUtc = item.StartTimeUtc;
      this.Duration = item.Duration;
      this.IsAnswered = item.IsAnswered;
      this.Direction = item.Direction;
      this.IsExternal = item.IsExternal;
      this.CalledContact = ContactModel.FromContact(item.CalledContact);
      this.CallerContact = ContactModel.FromContact(item.CallerContact);
      // Combines the owning device's id with the history item id, so equal history ids from
      // different devices stay distinct.
      this.UniqueId = UniqueIdObj.Create().Add("DeviceId", item.Parent.Device.Id).Add("CallHistoryId", item.Id).Serialize();
    }

    public string UniqueId { get; }

    public string Id { get; set; }

    public DateTime StartTimeUtc { get; set; }

    public CallState CallState => CallState.Disconnected;

    public TimeSpan Duration { get; set; }

    public bool IsAnswered { get; set; }

    public CallDirection Direction { get; set; }

    public bool IsExternal { get; set; }

    public ContactModel CallerContact { get; set; }

    public ContactModel CalledContact { get; set; }

    /// <summary>
    /// For an outgoing call the remote party is the called contact; for every other direction it is
    /// the caller. Tel and Name are null when that contact is null.
    /// </summary>
    public ContactModel Contact => this.Direction == CallDirection.Outgoing ? this.CalledContact : this.CallerContact;

    public string Tel => this.Contact?.DisplayTel;

    public string Name => this.Contact?.DisplayName;

    public bool Completed => true;

    public Dictionary<string, string> CustomData => null;
  }
}
