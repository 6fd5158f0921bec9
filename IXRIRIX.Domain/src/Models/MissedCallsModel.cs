/*
 * Holds a set of missed-call history items, keeping the caller's array reference as given rather
 * than a copy.
 */
using IXRIRIX.Common.Misc;
using IXRIRIX.Domain.Models;

// ReSharper disable once CheckNamespace

namespace IXRIRIX.Domain.Models
{
    public class MissedCallsModel
    {
        public CallHistoryItemModel[] Calls { get; }

        public MissedCallsModel(CallHistoryItemModel[] missedCalls)
        {
            Calls = missedCalls;
        }
    }
}
