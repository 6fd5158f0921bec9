/*
 * Mirrors the entries of the logger's list target into a queue of LogEntryModel wrappers and
 * re-raises the target's add and remove events as its own. The constructor seeds the queue from
 * the target's current entries, the two handlers keep it in step, and Dispose detaches them.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Domain.EventArgs;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.Managers
{
    public class LoggingManager : ILoggingManager, IDisposable
    {
        private readonly ConcurrentQueue<LogEntryModel> _entries;
        private readonly ListLoggerTarget _listLoggetTarget;

        public LoggingManager()
        {
            // Throws InvalidOperationException when no ListLoggerTarget is registered; if several
            // are registered, the first one is used.
            _listLoggetTarget = Logger.Targets.OfType<ListLoggerTarget>().FirstOrDefault();
            if (_listLoggetTarget==null) throw new InvalidOperationException("List logger target!");
            _entries = new ConcurrentQueue<LogEntryModel>(_listLoggetTarget.Entries.Select(s=>new LogEntryModel(s)));
            _listLoggetTarget.EntryAdded += ListLoggetTargetOnEntryAdded;
            _listLoggetTarget.EntryRemoved += ListLoggetTargetOnEntryRemoved;
        }

        private void ListLoggetTargetOnEntryRemoved(object sender, ListLoggerTarget.EntryEventArgs e)
        {
            // Pops the head of the queue without reading e.Entry, so the mirror matches the target
            // only while the target drops its entries oldest first.
            if (_entries.TryDequeue(out var entry))
                EntryRemoved.Raise(this, new LogEntryModelEventArgs(entry));
        }

        private void ListLoggetTargetOnEntryAdded(object sender, ListLoggerTarget.EntryEventArgs e)
        {
            var entry = new LogEntryModel(e.Entry);
            _entries.Enqueue(entry);
            EntryAdded.Raise(this, new LogEntryModelEventArgs(entry));
        }

        public event EventHandler<LogEntryModelEventArgs> EntryAdded;

        public event EventHandler<LogEntryModelEventArgs> EntryRemoved;

        /// <summary>
        /// Returns a snapshot array, so later additions or removals do not change an array already
        /// handed out.
        /// </summary>
        public LogEntryModel[] Entries => _entries.ToArray();

        public void Dispose()
        {
            _listLoggetTarget.EntryAdded -= ListLoggetTargetOnEntryAdded;
            _listLoggetTarget.EntryRemoved -= ListLoggetTargetOnEntryRemoved;
        }
    }
}
