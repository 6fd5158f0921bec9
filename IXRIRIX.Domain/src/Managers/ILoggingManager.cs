/*
 * Exposes log entries as an array, with events as single entries are added or removed.
 */
using System;
using IXRIRIX.Domain.EventArgs;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.Managers
{
    public interface ILoggingManager
    {
        event EventHandler<LogEntryModelEventArgs> EntryAdded;

        event EventHandler<LogEntryModelEventArgs> EntryRemoved;

        LogEntryModel[] Entries { get; }

    }
}
