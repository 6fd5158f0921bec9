using System.IO;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Utils;

namespace CrmAddin.Legacy.Server;

// Sends each log entry over the log pipe, one serialized LegacyLogEntry a line, for the client's log reader.
internal class StreamLoggerTarget : ILoggerTarget
{
    private readonly StreamWriter _writer;

    public StreamLoggerTarget(Stream stream)
    {
        _writer = new StreamWriter(stream) { AutoFlush = true };
    }

    public void ProcessLogEntry(LogEntry e)
    {
        lock (_writer)
        {
            try
            {
                _writer.WriteLine(SerializationUtils.SerializeFully(new LegacyLogEntry(e)));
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
