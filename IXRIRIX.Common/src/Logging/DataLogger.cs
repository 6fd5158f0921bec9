using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IXRIRIX.Common.Logging
{
    // Raw traffic log (requests, responses, socket frames), one stream per tag.
    public static class DataLogger
    {
        public static List<IDataLoggerTarget> Targets { get; } = new List<IDataLoggerTarget>();

        public static void AddTarget(IDataLoggerTarget target)
        {
            lock (Targets) Targets.Add(target);
        }

        public static void DisposeAndClearAllTargets()
        {
            IDataLoggerTarget[] all;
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

        public static void Log(string tag, DataDirection direction, string text)
            => Log(tag, direction, Encoding.UTF8.GetBytes(text ?? ""), Encoding.UTF8);

        public static void Log(string tag, DataDirection direction, byte[] buffer, Encoding encoding)
        {
            IDataLoggerTarget[] all;
            lock (Targets) all = Targets.ToArray();
            if (all.Length == 0) return;
            var entry = new DataLogEntry { Tag = tag, Direction = direction, Buffer = buffer, Encoding = encoding };
            foreach (var t in all)
            {
                try { t.ProcessDataLogEntry(entry); }
                catch { }
            }
        }
    }
}
