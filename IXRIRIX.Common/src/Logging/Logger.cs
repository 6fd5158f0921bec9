using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace IXRIRIX.Common.Logging
{
    public static class Logger
    {
        public static List<ILoggerTarget> Targets { get; } = new List<ILoggerTarget>();

        public static void AddTarget(ILoggerTarget target)
        {
            lock (Targets) Targets.Add(target);
        }

        public static void FlushAllTargets()
        {
            foreach (var t in Snapshot())
            {
                try { t.Flush(); }
                catch { /* a failing target must not break the caller */ }
            }
        }

        public static void DiposeAndClearAllTargets()
        {
            ILoggerTarget[] all;
            lock (Targets)
            {
                all = Targets.ToArray();
                Targets.Clear();
            }
            foreach (var t in all.OfType<IDisposable>())
            {
                try { t.Dispose(); }
                catch { }
            }
        }

        public static void Write(string message, LogLevel level, string memberName, string source, int lineNumber)
        {
            var entry = new LogEntry { Message = message, Level = level, MemberName = memberName, FilePath = source, LineNumber = lineNumber };
            foreach (var t in Snapshot())
            {
                try { t.ProcessLogEntry(entry); }
                catch { }
            }
        }

        public static void Trace(string message = "", [CallerMemberName] string memberName = "", [CallerFilePath] string source = "", [CallerLineNumber] int lineNumber = 0)
            => Write(message, LogLevel.Trace, memberName, source, lineNumber);

        public static void Debug(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string source = "", [CallerLineNumber] int lineNumber = 0)
            => Write(message, LogLevel.Debug, memberName, source, lineNumber);

        public static void Info(string message = "", [CallerMemberName] string memberName = "", [CallerFilePath] string source = "", [CallerLineNumber] int lineNumber = 0)
            => Write(message, LogLevel.Info, memberName, source, lineNumber);

        public static void Warning(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string source = "", [CallerLineNumber] int lineNumber = 0)
            => Write(message, LogLevel.Warning, memberName, source, lineNumber);

        public static void Error(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string source = "", [CallerLineNumber] int lineNumber = 0)
            => Write(message, LogLevel.Error, memberName, source, lineNumber);

        public static void Exception(Exception ex, [CallerMemberName] string memberName = "", [CallerFilePath] string source = "", [CallerLineNumber] int lineNumber = 0)
            => Write(ex?.ToString(), LogLevel.Error, memberName, source, lineNumber);

        private static ILoggerTarget[] Snapshot()
        {
            lock (Targets) return Targets.ToArray();
        }
    }
}
