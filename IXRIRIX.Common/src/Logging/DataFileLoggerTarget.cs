using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace IXRIRIX.Common.Logging
{
    // Writes raw data entries to one file per tag in the folder: "<start time>@<tag>.data".
    public class DataFileLoggerTarget : IDataLoggerTarget, IDisposable
    {
        private static readonly string Name = DateTime.Now.ToString("ddMMyyyy_HHmmss");
        private readonly Dictionary<string, StreamWriter> _writers = new Dictionary<string, StreamWriter>();
        private readonly string _folder;

        public DataFileLoggerTarget(string folder)
        {
            _folder = folder;
        }

        public void ProcessDataLogEntry(DataLogEntry e)
        {
            var content = (e.Encoding ?? Encoding.Default).GetString(e.Buffer ?? new byte[0]);
            lock (_writers)
            {
                if (!_writers.TryGetValue(e.Tag ?? "", out var w))
                {
                    var tag = string.Join("_", (e.Tag ?? "").Split(Path.GetInvalidFileNameChars()));
                    Directory.CreateDirectory(_folder);
                    var path = Path.Combine(_folder, Name + "@" + tag + ".data");
                    w = new StreamWriter(new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
                    _writers[e.Tag ?? ""] = w;
                }
                w.WriteLine($"{e.DateTime:yy/MM/dd HH:mm:ss.fff}\t{e.Direction}");
                w.WriteLine(content);
            }
        }

        public void Dispose()
        {
            lock (_writers)
            {
                foreach (var w in _writers.Values) w.Dispose();
                _writers.Clear();
            }
        }
    }
}
