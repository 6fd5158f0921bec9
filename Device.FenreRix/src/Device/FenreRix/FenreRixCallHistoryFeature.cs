/*
 * Builds the call history from the server's call record list. Each record's phone-call views are
 * parsed in history mode, and records whose views yield no result are dropped.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;

namespace Device.FenreRix
{
	public partial class FenreRixDevice
	{
		private class FenreRixCallHistoryFeature : CallHistoryFeature<FenreRixDevice>
		{
			public FenreRixCallHistoryFeature(FenreRixDevice device) : base(device)
			{
			}

			public override async Task<CallHistoryItem[]> FetchCallHistory()
			{
				var res = await Device.Client.GetCdrList(250);

				var items = new List<CallHistoryItem>();
				
				foreach (var kvp in res.Entry)
				{
					// History mode walks the views last-first and reports CallState.None, so each
					// item takes its parties and direction from the last view.
					var resHistoryItem = Device.ParseViews(null, kvp.Value.PhoneCallView, true);

					if (resHistoryItem != null)
					{
						// The record's key becomes the item id, and its Published time is
						// converted to UTC.
						items.Add(new CallHistoryItem(this, kvp.Key)
						{
							CalledContact = resHistoryItem.Called,
							CallerContact = resHistoryItem.Caller,
							Direction = resHistoryItem.Direction,
							StartTimeUtc = kvp.Value.Published.ToUniversalTime()
						});
					}
				}

				return items.ToArray();
			}
		}
	}
}
