/*
 * Keeps recent log entries in memory, one concurrent queue per log level, and raises events as
 * entries arrive and as old ones are dropped.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIX.Common.Logging
{
    public class ListLoggerTarget : ILoggerTarget
    {
        public int MaxEntriesCount { get; set; } = 100;

        private readonly ConcurrentDictionary<LogLevel, ConcurrentQueue<LogEntry>> _entries =
            new ConcurrentDictionary<LogLevel, ConcurrentQueue<LogEntry>>();

        /// <summary>
        /// Entries are grouped by level in no guaranteed level order, and run oldest first within
        /// each level.
        /// </summary>
        public IEnumerable<LogEntry> Entries => _entries.Values.SelectMany(s => s);

        public event EventHandler<EntryEventArgs> EntryAdded;
        public event EventHandler<EntryEventArgs> EntryRemoved;

        public void ProcessLogEntry(LogEntry e)
        {
            var queue = _entries.GetOrAdd(e.Level, level => new ConcurrentQueue<LogEntry>());
            queue.Enqueue(e);
            EntryAdded?.Invoke(this, new EntryEventArgs(e));
            // The cap is per level, so Entries can hold MaxEntriesCount entries for each level.
            // EntryAdded fires before trimming, so with a cap of zero each entry is added and then
            // removed at once.
            while (queue.Count > MaxEntriesCount)
            {
                if (queue.TryDequeue(out var removed))
                    EntryRemoved?.Invoke(this, new EntryEventArgs(removed));
            }
        }

        public void Flush()
        {

        }

        public class EntryEventArgs : System.EventArgs
        {
            public EntryEventArgs(LogEntry entry)
            {
                Entry = entry;
            }

            public LogEntry Entry { get; }
        }
    }
}
