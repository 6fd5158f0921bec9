/*
 * Adapts the application's logger to a Serilog file sink. The constructor opens the file at
 * verbose level, ProcessLogEntry maps each entry's level and writes "file::member<TAB>message",
 * and Dispose closes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Serilog;
using Serilog.Events;
using IXRIRIX.Common;
using IXRIRIX.Common.Logging;

namespace Integrator
{ 
    public class SerilogTarget : ILoggerTarget
    {
        private readonly Serilog.Core.Logger _logger;
        /// <summary>
        /// Maps the application's log levels to Serilog levels. A level missing from this map makes
        /// ProcessLogEntry throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<LogLevel, LogEventLevel> LevelMap = new Dictionary<LogLevel, LogEventLevel>
                {
                    {LogLevel.Debug, LogEventLevel.Debug},
                    {LogLevel.Info, LogEventLevel.Information},
                    {LogLevel.Error, LogEventLevel.Error},
                    {LogLevel.Trace, LogEventLevel.Verbose},
                    {LogLevel.Warning, LogEventLevel.Warning},
                };

        public SerilogTarget(string fileName)
        {
            const string template = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}";
            var loggerConfiguration = new LoggerConfiguration()
                .WriteTo.File(
                    fileName,
                    LogEventLevel.Verbose,
                     outputTemplate:template,
                    fileSizeLimitBytes: 1024 * 1024 *1024
                );

            loggerConfiguration.MinimumLevel.Verbose();

            _logger = loggerConfiguration.CreateLogger();
        }

        /// <summary>
        /// Does nothing here; buffered output is written out when the logger is disposed.
        /// </summary>
        public void Flush()
        {
        }

        public void ProcessLogEntry(LogEntry e)
        {
            var level = SerilogTarget.LevelMap[e.Level];
            var format = "{0}::{1}\t{2}";
            // Only the source file's bare name is kept: a FilePath of C:\src\Foo.cs, member Bar
            // and message x produce Foo::Bar<TAB>x.
            this._logger.Write(level, format, Path.GetFileNameWithoutExtension(e.FilePath), e.MemberName, e.Message);
        }

        public void Dispose()
        {
            _logger?.Dispose();
        }
    }
}
