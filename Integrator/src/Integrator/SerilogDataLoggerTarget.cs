/*
 * Writes raw data log entries to one file per tag under the temp folder. Each tag gets its own
 * Serilog file logger, created on first use and cached in a concurrent dictionary. Every entry's
 * bytes are decoded to text and written as a timestamp and direction header followed by the
 * content, and Dispose closes every cached logger.
 */
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Raw;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.IO;
using IXRIRIX.Common.Logging;
using Logger = Serilog.Core.Logger;


namespace Integrator
{
    public class SerilogDataLoggerTarget : IDataLoggerTarget
    {
        /// <summary>
        /// Computed once when the type is first used and shared by every instance, so each process
        /// run gets its own file set, logs/&lt;start time&gt;@&lt;tag&gt;.data.
        /// </summary>
        private static readonly string Name = DateTime.Now.ToString("ddMMyyyy_HHmmss");
        private readonly ConcurrentDictionary<string, Logger> _loggers = new ConcurrentDictionary<string, Logger>();

        private static Logger CreateLogger(string key)
        {
            var filename = FileName.Temp.ChangeKey(key).ToPathString();

            // Each file is capped at 1 GiB, after which Serilog stops writing to it because
            // rolling is off; buffered output is flushed to disk every 3 seconds.
            var loggerConfiguration = new LoggerConfiguration()
                .WriteTo.File(
                    filename,
                    LogEventLevel.Verbose,
                    outputTemplate: "{Message}{NewLine}",
                    fileSizeLimitBytes: 1024 * 1024 * 1024,
                    flushToDiskInterval: TimeSpan.FromSeconds(3));

            loggerConfiguration.MinimumLevel.Verbose();

            return loggerConfiguration.CreateLogger();
        }

        public void ProcessDataLogEntry(DataLogEntry e)
        {
            var k = "logs/" + SerilogDataLoggerTarget.Name +"@"+ e.Tag + ".data";
            var logger = this._loggers.GetOrAdd(k, SerilogDataLoggerTarget.CreateLogger);

            // Entries without an encoding are decoded with the system default code page.
            var content = (e.Encoding ?? Encoding.Default).GetString(e.Buffer);

            // The :l format writes strings without quotes. Together with the output template, each
            // entry becomes a line "timestamp<TAB>direction", then the content, then two newlines,
            // which leaves a blank line between entries.
            logger.Write(
                LogEventLevel.Verbose,
                "{Timestamp:l}\t{Dir}\t{NewLine:l}{Message:l}{NewLine:l}",
                DateTime.Now.ToString("yy/MM/dd HH:mm:ss.fff"),
                e.Direction,
                Environment.NewLine,
                content
            );
        }

        public void Dispose()
        {
            foreach (var item in this._loggers.Values)
            {
                item.Dispose();
            }
        }
    }
}
