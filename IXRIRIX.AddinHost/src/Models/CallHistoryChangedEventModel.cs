/*
 * Call-history event with the full history and optionally the missed calls. Both sit in their own
 * properties, so the base Payload stays null.
 */
using IXRIRIX.Domain.Models;

namespace IXRIRIX.AddinHost.Models
{
	public class CallHistoryChangedEventModel : EventModel
	{
		public CallHistoryItemModel[] CallHistory { get; }
		public CallHistoryItemModel[] Missed { get;  }

		public CallHistoryChangedEventModel(CallHistoryItemModel[] callHistory, CallHistoryItemModel[] missed = null) : base(EventType.CallHistoryChanged)
		{
			CallHistory = callHistory;
			Missed = missed;
		}
	}
}
