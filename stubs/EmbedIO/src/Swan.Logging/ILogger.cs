// Stand-in for Swan.Logging.ILogger: a sink that receives the web server's log messages.
using System;

namespace Swan.Logging
{
    public interface ILogger : IDisposable
    {
        LogLevel LogLevel { get; }

        void Log(LogMessageReceivedEventArgs logEvent);
    }
}
