// Stand-in for Swan.Logging.Logger: passes the web server's messages to the registered loggers.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Swan.Logging
{
    public static class Logger
    {
        private static readonly List<ILogger> Loggers = new List<ILogger>();

        public static void RegisterLogger(ILogger logger)
        {
            lock (Loggers)
            {
                Loggers.Add(logger);
            }
        }

        internal static void Log(LogLevel level, string source, string message, [CallerMemberName] string callerMemberName = "", [CallerLineNumber] int callerLineNumber = 0)
        {
            ILogger[] loggers;
            lock (Loggers)
            {
                loggers = Loggers.ToArray();
            }

            var args = new LogMessageReceivedEventArgs(level, message, source, callerMemberName, callerLineNumber);
            foreach (var logger in loggers)
            {
                if (level >= logger.LogLevel)
                {
                    logger.Log(args);
                }
            }
        }
    }
}
