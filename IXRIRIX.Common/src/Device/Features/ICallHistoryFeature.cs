/*
 * Declares a device feature that asynchronously fetches the call history as an array.
 */
using System.Threading.Tasks;
using IXRIRIX.Common.Core;

namespace IXRIRIX.Common.Device.Features {
    public interface ICallHistoryFeature : IFeature {
        Task<CallHistoryItem[]> FetchCallHistory();
    }
}
