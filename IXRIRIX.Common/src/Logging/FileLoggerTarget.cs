using System;
using System.IO;
using IXRIRIX.Common.IO;

namespace IXRIRIX.Common.Logging
{
    // Appends one line per entry: "time [LEVEL] File::Member\tmessage".
    public class FileLoggerTarget : ILoggerTarget, IDisposable
    {
        private readonly object _sync = new object();
        private StreamWriter _writer;

        public FileLoggerTarget(FileName file)
        {
            var path = file.ToPathString();
            var dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            _writer = new StreamWriter(new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
        }

        protected virtual bool CheckEntry(LogEntry e) => true;

        public void ProcessLogEntry(LogEntry e)
        {
            if (!CheckEntry(e)) return;
            var line = $"{e.When:yyyy-MM-dd HH:mm:ss.fff zzz} [{e.Level.ToString().ToUpperInvariant()}] {Path.GetFileNameWithoutExtension(e.FilePath)}::{e.MemberName}\t{e.Message}";
            lock (_sync) _writer?.WriteLine(line);
        }

        public void Flush()
        {
            lock (_sync) _writer?.Flush();
        }

        public void Dispose()
        {
            lock (_sync)
            {
                _writer?.Dispose();
                _writer = null;
            }
        }
    }
}
