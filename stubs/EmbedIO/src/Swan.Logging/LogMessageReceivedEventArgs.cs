// Stand-in for Swan.Logging.LogMessageReceivedEventArgs: one log message of the web server.
using System;

namespace Swan.Logging
{
    public class LogMessageReceivedEventArgs : EventArgs
    {
        internal LogMessageReceivedEventArgs(LogLevel messageType, string message, string source, string callerMemberName, int callerLineNumber)
        {
            MessageType = messageType;
            Message = message;
            Source = source;
            CallerMemberName = callerMemberName;
            CallerLineNumber = callerLineNumber;
        }

        public LogLevel MessageType { get; }

        public string Message { get; }

        public string Source { get; }

        public string CallerMemberName { get; }

        public int CallerLineNumber { get; }
    }
}
