/*
 * Event data wrapping one log entry, used by ILoggingManager's EntryAdded and EntryRemoved.
 */
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.EventArgs
{
    public class LogEntryModelEventArgs : System.EventArgs
    {
        public LogEntryModel LogEntry { get; }

        public LogEntryModelEventArgs(LogEntryModel logEntry)
        {
            LogEntry = logEntry;
        }
    }
}
