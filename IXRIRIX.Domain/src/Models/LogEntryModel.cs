/*
 * Wraps a log entry with an id of its own and read-only pass-through properties.
 */
using System;
using IXRIRIX.Common;
using IXRIRIX.Common.Logging;

namespace IXRIRIX.Domain.Models
{
    public class LogEntryModel
    {
        public LogEntry LogEntry { get; }
        /// <summary>
        /// A new GUID is made per wrapper ("N" format: 32 hex digits, no hyphens), so wrapping the
        /// same entry twice yields two different Ids.
        /// </summary>
        public string Id { get; } = Guid.NewGuid().ToString("N");

        public LogEntryModel(LogEntry logEntry)
        {
            LogEntry = logEntry;
        }

        /// <summary>
        /// Each of these reads LogEntry on every access, so LogEntry must not be null.
        /// </summary>
        public string Message => LogEntry.Message;
        public LogLevel Level => LogEntry.Level;
        public string MemberName => LogEntry.MemberName;
        public int LineNumber => LogEntry.LineNumber;
        public string FilePath => LogEntry.FilePath;
        public DateTime When => LogEntry.When;
    }
}
