/*
 * Abstract base for features that fetch a device's call history, which subclasses implement.
 */
using System.Threading.Tasks;

namespace IXRIRIX.Common.Device.Features
{
    public abstract class CallHistoryFeature<T> : Feature<T>, ICallHistoryFeature
        where T : IDevice
    {
        public CallHistoryFeature(T device) : base(device)
        {
        }
    
        public abstract Task<CallHistoryItem[]> FetchCallHistory();
    }
}
