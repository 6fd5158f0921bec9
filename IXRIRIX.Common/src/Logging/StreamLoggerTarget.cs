using System;
using System.IO;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.Logging
{
    // Sends each log entry over a stream (a server's log pipe), one serialized entry a line (SerializeFully), for the
    // client's log reader; wrap gives what is sent for an entry (by default the entry itself).
    public class StreamLoggerTarget : ILoggerTarget
    {
        private readonly StreamWriter _writer;
        private readonly Func<LogEntry, object> _wrap;

        public StreamLoggerTarget(Stream stream, Func<LogEntry, object> wrap = null)
        {
            _writer = new StreamWriter(stream) { AutoFlush = true };
            _wrap = wrap ?? (e => e);
        }

        public void ProcessLogEntry(LogEntry e)
        {
            lock (_writer)
            {
                try
                {
                    _writer.WriteLine(SerializationUtils.SerializeFully(_wrap(e)));
                }
                catch (IOException)
                {
                    // the client has gone
                }
            }
        }

        public void Flush()
        {
            lock (_writer) _writer.Flush();
        }
    }
}
