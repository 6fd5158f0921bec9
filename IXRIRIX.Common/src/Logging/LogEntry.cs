/*
 * Describes one log message with its level, its source location, and the thread and time at which
 * it was created.
 */
using System;
using System.Threading;

namespace IXRIRIX.Common.Logging
{
    [Serializable]
    public class LogEntry
    {
        /// <summary>
        /// Set when the LogEntry type is first initialized; this is the zero point for
        /// TimeSinceStartup.
        /// </summary>
        public static readonly DateTime StartupTime = DateTime.Now;

        public LogEntry()
        {
        }

        public string Id { get; } = Guid.NewGuid().ToString();
        public DateTime When { get; set; } = DateTime.Now;

        public TimeSpan TimeSinceStartup => When - StartupTime;
        public string Message { get; set; } = null;

        public LogLevel Level { get; set; }
        /// <summary>
        /// Taken from the thread that constructs the entry.
        /// </summary>
        public int ThreadId { get; private set; } = Thread.CurrentThread.ManagedThreadId;
        public string MemberName { get; set; } = null;
        public int LineNumber { get; set; } = 0;
        public string FilePath { get; set; } = null;
    }
}
