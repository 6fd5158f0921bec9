namespace Torderel.Sdd.Data.ClientPlugIn
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// class to create some trace/log/debug messages from Plugin
    /// </summary>
    internal class SimpleTracerImplementation : ITracerImplementation
    {
        #region private fields
        private static readonly object StaticSyncRoot = new object();
        /// <summary>
        /// Category list and writer are static and shared by all instances, so Close on any
        /// instance ends logging for all of them.
        /// </summary>
        private static readonly List<string> ActiveTraceCategories = new List<string>();
        private static TextWriter log = null;
        #endregion
        #region ITracerImplementation Members

        /// <summary>
        /// Adds error export entry err4 to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="format">message format</param>
        /// <param name="parameters"> list of parameters</param>
        public void Error(string category, string format, params object[] parameters)
        {
            // The level letter e, w, i or v becomes the first bracketed field of the line.
            this.WriteTrace("e", category, null, format, parameters);
        }

        /// <summary>
        /// Adds warning export entry err4 to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="format">message format</param>
        /// <param name="parameters">list of parameters</param>
        public void Warning(string category, string format, params object[] parameters)
        {
            this.WriteTrace("w", category, null, format, parameters);
        }

        /// <summary>
        /// Adds information entry err4 to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="format">message format</param>
        /// <param name="parameters">list of parameters</param>
        public void Information(string category, string format, params object[] parameters)
        {
            this.WriteTrace("i", category, null, format, parameters);
        }

        /// <summary>
        /// Adds verbose export entry err4 to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="format">message format</param>
        /// <param name="parameters">list of parameters</param>
        public void Verbose(string category, string format, params object[] parameters)
        {
            this.WriteTrace("v", category, null, format, parameters);
        }

        /// <summary>
        /// Adds error export entry err4 and exception details to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="exception">exception</param>
        /// <param name="format">message format</param>
        /// <param name="parameters">list of parameters</param>
        public void Error(string category, Exception exception, string format, params object[] parameters)
        {
            this.WriteTrace("e", category, exception, format, parameters);
        }

        /// <summary>
        /// Adds warning export entry err4 and exception details to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="exception">exception</param>
        /// <param name="format">message format</param>
        /// <param name="parameters">list of parameters</param>
        public void Warning(string category, Exception exception, string format, params object[] parameters)
        {
            this.WriteTrace("w", category, exception, format, parameters);
        }

        /// <summary>
        /// Adds information entry err4 and exception details to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="exception">exception</param>
        /// <param name="format">message format</param>
        /// <param name="parameters">list of parameters</param>
        public void Information(string category, Exception exception, string format, params object[] parameters)
        {
            this.WriteTrace("i", category, exception, format, parameters);
        }

        /// <summary>
        /// Adds verbose export entry err4 and exception details to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="exception">exception</param>
        /// <param name="format">message format</param>
        /// <param name="parameters">list of parameters</param>
        public void Verbose(string category, Exception exception, string format, params object[] parameters)
        {
            this.WriteTrace("v", category, exception, format, parameters);
        }

        /// <summary>
        /// Adds error export entry err4 and exception details to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="exception">exception</param>
        public void Error(string category, Exception exception)
        {
            // A null format means the entry holds only the header and the exception text.
            this.WriteTrace("e", category, exception, null);
        }

        /// <summary>
        /// Adds warning export entry err4 and exception details to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="exception">exception</param>
        public void Warning(string category, Exception exception)
        {
            this.WriteTrace("w", category, exception, null);
        }

        /// <summary>
        /// Adds information entry err4 and exception details to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="exception">exception</param>
        public void Information(string category, Exception exception)
        {
            this.WriteTrace("i", category, exception, null);
        }

        /// <summary>
        /// Adds verbose export entry err4 and exception details to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="exception">exception</param>
        public void Verbose(string category, Exception exception)
        {
            this.WriteTrace("v", category, exception, null);
        }
        #endregion
        #region private methods

        /// <summary>
        /// Writes a trace entry
        /// </summary>
        /// <param name="level">notification level</param>
        /// <param name="category">category</param>
        /// <param name="exception">optional exception</param>
        /// <param name="format">format</param>
        /// <param name="parameters">format parameters</param>
        private void WriteTrace(string level, string category, Exception exception, string format, params object[] parameters)
        {
            // The first call opens the log file and reads the categories, even when the category
            // turns out to be inactive.
            CheckInitialization();

            // Exact, case-sensitive match against the configured lines. Lines are not trimmed, so
            // trailing spaces prevent a match, and a null category never matches.
            if (!ActiveTraceCategories.Contains(category))
            {
                return;
            }

            // Any failure while formatting or writing is swallowed and the entry is lost.
            try
            {
                StringBuilder builder = new StringBuilder();

                if (!string.IsNullOrEmpty(level))
                {
                    builder.AppendFormat("[{0}]", level);
                }

                // The resulting line looks like
                // "[i][14:05:09:1234567][Torderel.Sdd.Benchmark](T7)" followed by the text.
                builder.AppendFormat("[{0}]", DateTime.Now.ToString("HH:mm:ss:fffffff", CultureInfo.CurrentCulture));

                if (!string.IsNullOrEmpty(category))
                {
                    builder.AppendFormat(CultureInfo.CurrentCulture, "[{0}]", category);
                }

                builder.AppendFormat("(T{0})", System.Threading.Thread.CurrentThread.ManagedThreadId);

                if (exception != null)
                {
                    // The exception text comes before the formatted message, with no separator
                    // between them.
                    builder.AppendFormat("EXCEPTION:{0}", exception.ToString());
                }

                if (format != null)
                {
                    // A format with placeholders but too few parameters throws FormatException.
                    // The catch below swallows it, so the entry is lost.
                    builder.AppendFormat(CultureInfo.CurrentCulture, format, parameters);
                }

                this.Log(builder.ToString());
            }
            catch (Exception)
            {
                // no exception handling here: this is a trace method that should never fail.
                // A trace method must ignore exceptions.
                // tracing via Torderel framework may possibly throw a recursive exception if FrameworkExceptionTranslator is active ( => endless recursion)
            }
        }

        /// <summary>
        /// Logs a log entry
        /// </summary>
        /// <param name="logEntry">log entry</param>
        private void Log(string logEntry)
        {
            CheckInitialization();
            // AutoFlush is not set, so entries reach the file when the buffer fills or when Close
            // flushes.
            log.WriteLine(logEntry);
        }

        /// <summary>
        /// Check for active Implementation; if implementation is null it is initialized
        /// </summary>
        private void CheckInitialization()
        {
            if (log == null)
            {
                lock (StaticSyncRoot)
                {
                    if (log == null)
                    {
                        // Opened in append mode. The writer is assigned before ReadConfiguration
                        // so that its Log calls find it open and do not recurse.
                        log = new StreamWriter(GetLogFile(), true);
                        ReadConfiguration();
                    }
                }
            }
        }

        /// <summary>
        /// read the config file for trace/log/debug configuration
        /// </summary>
        private void ReadConfiguration()
        {
            string path = GetConfigurationFilePath();

            // A missing file leaves the list empty, which falls back to the defaults below.
            if (File.Exists(path))
            {
                using (TextReader reader = new StreamReader(path))
                {
                    string line = null;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Each line is taken verbatim as a category, including empty lines.
                        ActiveTraceCategories.Add(line);
                    }
                }
            }

            // The defaults apply only when the file yielded no lines at all.
            if (ActiveTraceCategories.Count == 0)
            {
                ActiveTraceCategories.Add("Torderel.Sdd.Data.ClientPlugIn");
                ActiveTraceCategories.Add("Torderel.Sdd.Benchmark");
            }

            Log("SDD client data internal tracing activated");
            Log("config file:" + path);
            Log("active trace categories:");

            foreach (string traceCategory in new List<string>(ActiveTraceCategories))
            {
                Log(traceCategory);
            }
        }

        /// <summary>
        /// Test if tracing is on
        /// </summary>
        /// <returns>true if the configuration file exists</returns>
        internal static bool IsConfigured()
        {
            // Only the presence of the file switches tracing on. Its contents are not checked
            // here.
            return File.Exists(GetConfigurationFilePath());
        }

        /// <summary>
        /// get absolute config file path
        /// </summary>
        /// <returns>the absolute path to the configuration file</returns>
        private static string GetConfigurationFilePath()
        {
            // The path resolves to LocalApplicationData\torderel\log\sdd\LogDataClient.txt.
            string tracedir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "torderel\\log\\sdd");
            string filename = "LogDataClient.txt";
            return Path.Combine(tracedir, filename);
        }

        /// <summary>
        /// Get log file.
        /// </summary>
        /// <returns>server log file name</returns>
        private static string GetLogFile()
        {
            DateTime processStartTime = Process.GetCurrentProcess().StartTime;
            string dateTimeString = processStartTime.ToString("u", CultureInfo.InvariantCulture);
            // The "u" format ends with 'Z'. Colons become dots so the text is valid in a file
            // name, and the trailing 'Z' is cut off.
            dateTimeString = dateTimeString.Replace(':', '.').Substring(0, dateTimeString.Length - 1);

            string tracedir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "torderel\\log\\sdd\\Data.Client");

            if (!Directory.Exists(tracedir))
            {
                System.IO.Directory.CreateDirectory(tracedir);
            }

            // Argument {1} is the start time and {0} the process id, giving
            // "Data.Client.yyyy-MM-dd HH.mm.ss.p1234.log". Each process gets its own file.
            string filename = string.Format(CultureInfo.InvariantCulture, "Data.Client.{1}.p{0}.log", Process.GetCurrentProcess().Id, dateTimeString);
            return Path.Combine(tracedir, filename);
        }

        /// <summary>
        /// closes the log writer
        /// </summary>
        internal void Close()
        {
            if (log != null)
            {
                lock (StaticSyncRoot)
                {
                    if (log != null)
                    {
                        // Flushes buffered entries that have not yet been written to the file.
                        log.Flush();
                        log.Close();
                        log = null;
                    }
                }
            }
        }
        #endregion
    }
}
