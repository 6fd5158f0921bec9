/*
 * Sends log entries to a Serilog file sink. It maps each LogLevel to a Serilog level and writes
 * the source file name, member name and message on one line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using IXRIRIX.Common;
using IXRIRIX.Common.Logging;

namespace TalraDex.Shared;

public class SerilogTarget : ILoggerTarget, IDisposable
{
    /// <summary>
    /// A LogLevel missing from this map throws KeyNotFoundException in ProcessLogEntry.
    /// </summary>
    private static readonly Dictionary<LogLevel, LogEventLevel> LevelMap = new Dictionary<LogLevel, LogEventLevel>
    {
        { LogLevel.Debug, LogEventLevel.Debug },
        { LogLevel.Info, LogEventLevel.Information },
        { LogLevel.Error, LogEventLevel.Error },
        { LogLevel.Trace, LogEventLevel.Verbose },
        { LogLevel.Warning, LogEventLevel.Warning }
    };

    private readonly Serilog.Core.Logger _logger;

    public SerilogTarget(string fileName) {
        // 1073741824 bytes is 1 GiB, and RollingInterval.Infinite means files never roll by time.
        // Minimum level Verbose lets every mapped level through, so filtering is left to callers.
        _logger = new LoggerConfiguration()
            .WriteTo.File(fileName, rollingInterval: RollingInterval.Infinite, retainedFileCountLimit: 31, fileSizeLimitBytes: 1073741824, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}")
            .MinimumLevel.Verbose()
            .CreateLogger();
    }

    /// <summary>
    /// Flush does nothing; disposing the logger in Dispose flushes the file sink.
    /// </summary>
    public void Flush() { }
    public void ProcessLogEntry(LogEntry e)
    {
        var file = Path.GetFileNameWithoutExtension(e.FilePath);

        var fmt = "{0}::{1}\t{2}";

        // A FilePath of "C:\src\Foo.cs" with member "Bar" logs "Foo::Bar", a tab, then the
        // message. The message is an argument, not the template, so braces in it are not read as
        // placeholders.
        _logger.Write(LevelMap[e.Level], fmt, file, e.MemberName, e.Message);
    }
    public void Dispose()
    {
        _logger?.Dispose();
    }
}
