using System.Linq;
using System.Threading.Tasks;
using Device.Xsi.Client;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;

namespace Device.Xsi
{
    // The user's placed, received and missed call logs as call history, newest first.
    public abstract class XsiCallHistoryFeature<T> : CallHistoryFeature<T> where T : XsiDevice
    {
        protected XsiCallHistoryFeature(T device) : base(device)
        {
        }

        protected abstract Task<CallLogs> InnerFetchCallHistory();

        public override async Task<CallHistoryItem[]> FetchCallHistory()
        {
            var logs = await InnerFetchCallHistory();
            Contact Factory(string tel, string name) => Device.CreateContact(new ContactInfo(tel, name));
            return new[]
                {
                    (logs?.placed, CallLogsCollectionType.Placed), (logs?.received, CallLogsCollectionType.Received), (logs?.missed, CallLogsCollectionType.Missed)
                }
                .SelectMany(l => (l.Item1 ?? new CallLogsEntry[0]).Select(e => e.ToCallHistoryItem(this, l.Item2, Device.OwnerContactInt, Factory)))
                .OrderByDescending(i => i.StartTimeUtc)
                .ToArray();
        }
    }
}
