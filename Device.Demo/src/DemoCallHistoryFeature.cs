/*
 * Builds an in-memory call history for the demo device. Each call that the telephony feature
 * reports as removed is turned into a history item and added to a list. FetchCallHistory returns a
 * copy of the list as it stands at the time of the call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Extensions;

namespace Device.Demo
{
    internal class DemoCallHistoryFeature : CallHistoryFeature<DemoDevice>
    {
        private readonly List<CallHistoryItem> _callHistory = new List<CallHistoryItem>();

        public DemoCallHistoryFeature(DemoDevice p) : base(p)
        {
            // The subscription starts in the constructor, so the history only covers calls removed
            // after this feature exists. IsAnswered is true only if the call's state history holds
            // a Connected entry, and a null history counts as unanswered. Every direction except
            // Internal, Meeting included, is marked external.
            p.TelephonyFeature().CallRemoved += (sender, e) =>
            {
                _callHistory.Add(new CallHistoryItem(this, e.Call.HostId)
                {
                    CalledContact = e.Call.CalledContact,
                    CallerContact = e.Call.CallerContact,
                    Direction = e.Call.Direction,
                    Duration = e.Call.Duration,
                    IsAnswered = e.Call.CallStateHistory?.Any(a => a.State == CallState.Connected) == true,
                    IsExternal = e.Call.Direction != CallDirection.Internal,
                    StartTimeUtc = e.Call.StartTimeUtc
                });
            };
        }

        public override Task<CallHistoryItem[]> FetchCallHistory()
        {
            // ToArray copies the list, so callers never hold the list that later removals keep
            // adding to.
            return Task.FromResult(_callHistory.ToArray());
        }
    }
}
