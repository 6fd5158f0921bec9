/*
 * Serializable snapshot of a log entry, with the level stored as an int and id, thread and timing
 * details appended to the message.
 */
using System;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Legacy
{
    [Serializable]
    public class LegacyLogEntry
    {
        public LegacyLogEntry(LogEntry log)
        {
            // A null entry leaves every property at its default, null or zero.
            if (log == null)
                return;
            FilePath = log.FilePath;
            Level = (int)log.Level;
            LineNumber = log.LineNumber;
            MemberName = log.MemberName;
            Message = string.Join(Environment.NewLine, log.Message, $"[Legacy log entry: Id={log.Id}; ThreadId={log.ThreadId}; When={log.When}; TimeSinceStartup={log.TimeSinceStartup}]");
        }

        public string FilePath { get; }
        public int Level { get; }
        public int LineNumber { get; }
        public string MemberName { get; }
        public string Message { get; }
    }
}
