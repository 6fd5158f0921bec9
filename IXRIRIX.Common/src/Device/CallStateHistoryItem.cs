/*
 * Immutable record of a call state change, stamped with its UTC creation time.
 */
using System;

namespace IXRIRIX.Common.Device
{
    [Serializable]
    public struct CallStateHistoryItem
    {
        public DateTime When { get; }
        public CallState State { get; }

        public CallStateHistoryItem(CallState state)
        {
            When = DateTime.UtcNow;
            State = state;
        }

        public override string ToString()
        {
            // Prints the time to the second, then the state.
            return string.Format("{0:yyyy-MM-dd HH:mm:ss} - {1}", When, State);
        }
    }
}
