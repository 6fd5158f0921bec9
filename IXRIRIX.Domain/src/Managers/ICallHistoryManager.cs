/*
 * Splits call history in two: ICallHistoryProvider exposes the list and its change event,
 * ICallHistoryManager adds refresh and missed calls.
 */
using System.Threading.Tasks;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.Managers
{
    public interface ICallHistoryManager: ICallHistoryProvider
    {
        Task RefreshCallHistory();
        CallHistoryItemModel[] MissedCalls { get; }
    }

    public interface ICallHistoryProvider
    {
        CallHistoryItemModel[] CallHistory { get; }

        event System.EventHandler CallHistoryChanged;
    }
}
