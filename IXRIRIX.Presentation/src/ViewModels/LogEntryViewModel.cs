/*
 * Read-only wrapper over a LogEntryModel that forwards its fields and takes its Id from the entry.
 */
using System;
using IXRIRIX.Common;
using IXRIRIX.Common.Utils;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.ViewModels
{
    public class LogEntryViewModel : Common.Presentation.ViewModel
    {
        public LogEntryModel LogEntry { get; }

        public LogEntryViewModel(LogEntryModel logEntry)
        {
            LogEntry = logEntry;
            Id = LogEntry.Id;
        }

        /// <summary>
        /// Worked out on every read from the entry's level, so it always matches Level.
        /// </summary>
        public Common.Graphics.Primitives.UcColor Color => ColorUtils.GetLogLevelColor(Level);

        public string Message => LogEntry.Message;
        public LogLevel Level => LogEntry.Level;
        public string MemberName => LogEntry.MemberName;
        public int LineNumber => LogEntry.LineNumber;
        public string FilePath => LogEntry.FilePath;
        public DateTime When => LogEntry.When;
    }
}
