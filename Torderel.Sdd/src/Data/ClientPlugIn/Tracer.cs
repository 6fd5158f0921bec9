namespace Torderel.Sdd.Data.ClientPlugIn
{
    using System;

    /// <summary>
    /// class to create some trace/log/debug messages from Plugin
    /// </summary>
    internal static class Tracer
    {
        #region internal properties
        /// <summary>
        /// Gets or sets the tracer implementation.
        /// </summary>
        /// <value>The tracer implementation.</value>
        internal static ITracerImplementation Implementation
        {
            get
            {
                // The getter runs the one-time check, so reading it can create the simple tracer.
                CheckTracerImplementation();
                return implementation;
            }

            set
            {
                try
                {
                    // Only a SimpleTracerImplementation being replaced by a different type is
                    // closed. Replacing it with another SimpleTracerImplementation keeps the
                    // shared file open.
                    if (implementation != null)
                    {
                        if (implementation is SimpleTracerImplementation)
                        {
                            SimpleTracerImplementation tracer_imp = implementation as SimpleTracerImplementation;

                            if ((!(value is SimpleTracerImplementation)) && tracer_imp != null)
                            {
                                // These lines are written by the old tracer before it closes, so
                                // the handover is recorded in its log file.
                                tracer_imp.Information("Torderel.Sdd.Data.ClientPlugIn", "Tracer.implementation is being set");
                                tracer_imp.Information("Torderel.Sdd.Data.ClientPlugIn", "new value:" + (value == null ? "null" : value.ToString()));
                                // The field is cleared before Close, so callers reading it
                                // meanwhile skip tracing rather than use the tracer being closed.
                                implementation = null;
                                tracer_imp.Close();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // no exception handling here: this is a trace method that should never fail.
                    // A trace method must ignore exceptions.
                }

                // Assigned even if the handover above failed. Null turns tracing off, and because
                // the check has already run, no default tracer is created again.
                implementation = value;
            }
        }

        #endregion

        #region private implementation
        /// <summary>
        /// the tracer implementation
        /// </summary>
        private static ITracerImplementation implementation = null;

        /// <summary>
        /// to synchronize accesses to the tracer
        /// </summary>
        private static object staticSyncRoot = new object();

        /// <summary>
        /// did we already tried checking if it's ok to instantiate an implementation
        /// </summary>
        private static bool checkedTracerImplementation = false;
        #endregion

        #region private static implementation
        /// <summary>
        /// checks if the tracer implementation type is set -
        /// </summary>
        private static void CheckTracerImplementation()
        {
            // The configuration file is tested once per process. Creating the file later does not
            // enable tracing until the process restarts.
            if (!checkedTracerImplementation)
            {
                lock (staticSyncRoot)
                {
                    if (!checkedTracerImplementation)
                    {
                        // An implementation set before first use is kept. The simple tracer is a
                        // default only when the configuration file exists.
                        if ((implementation == null) && SimpleTracerImplementation.IsConfigured())
                        {
                            implementation = new SimpleTracerImplementation();
                        }

                        // The check is marked done even when no tracer was created, so the file
                        // test is never repeated.
                        checkedTracerImplementation = true;
                    }
                }
            }
        }
        #endregion

        #region internal static api
        /// <summary>
        /// Adds error export entry err4 to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="format">message format</param>
        /// <param name="parameters"> list of parameters</param>
        internal static void Error(string category, string format, params object[] parameters)
        {
            // Every entry point runs the check, because any of them may be the first tracer use in
            // the process.
            CheckTracerImplementation();

            // A null implementation means tracing is off. After the first check, each call costs
            // only this null test.
            if (implementation != null)
            {
                implementation.Error(category, format, parameters);
            }
        }

        /// <summary>
        /// Adds warning export entry err4 to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="format">message format</param>
        /// <param name="parameters">list of parameters</param>
        internal static void Warning(string category, string format, params object[] parameters)
        {
            CheckTracerImplementation();

            if (implementation != null)
            {
                implementation.Warning(category, format, parameters);
            }
        }

        /// <summary>
        /// Adds information entry err4 to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="format">message format</param>
        /// <param name="parameters">list of parameters</param>
        internal static void Information(string category, string format, params object[] parameters)
        {
            CheckTracerImplementation();

            if (implementation != null)
            {
                implementation.Information(category, format, parameters);
            }
        }

        /// <summary>
        /// Adds verbose export entry err4 to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="format">message format</param>
        /// <param name="parameters">list of parameters</param>
        internal static void Verbose(string category, string format, params object[] parameters)
        {
            CheckTracerImplementation();

            if (implementation != null)
            {
                implementation.Verbose(category, format, parameters);
            }
        }

        /// <summary>
        /// Adds error export entry err4 and exception details to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="exception">exception</param>
        /// <param name="format">message format</param>
        /// <param name="parameters">list of parameters</param>
        internal static void Error(string category, Exception exception, string format, params object[] parameters)
        {
            CheckTracerImplementation();

            if (implementation != null)
            {
                implementation.Error(category, exception, format, parameters);
            }
        }

        /// <summary>
        /// Adds warning export entry err4 and exception details to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="exception">exception</param>
        /// <param name="format">message format</param>
        /// <param name="parameters">list of parameters</param>
        internal static void Warning(string category, Exception exception, string format, params object[] parameters)
        {
            CheckTracerImplementation();

            if (implementation != null)
            {
                implementation.Warning(category, exception, format, parameters);
            }
        }

        /// <summary>
        /// Adds information entry err4 and exception details to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="exception">exception</param>
        /// <param name="format">message format</param>
        /// <param name="parameters">list of parameters</param>
        internal static void Information(string category, Exception exception, string format, params object[] parameters)
        {
            CheckTracerImplementation();

            if (implementation != null)
            {
                implementation.Information(category, exception, format, parameters);
            }
        }

        /// <summary>
        /// Adds verbose export entry err4 and exception details to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="exception">exception</param>
        /// <param name="format">message format</param>
        /// <param name="parameters">list of parameters</param>
        internal static void Verbose(string category, Exception exception, string format, params object[] parameters)
        {
            CheckTracerImplementation();

            if (implementation != null)
            {
                implementation.Verbose(category, exception, format, parameters);
            }
        }

        /// <summary>
        /// Adds error export entry err4 and exception details to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="exception">exception</param>
        internal static void Error(string category, Exception exception)
        {
            CheckTracerImplementation();

            if (implementation != null)
            {
                implementation.Error(category, exception);
            }
        }

        /// <summary>
        /// Adds warning export entry err4 and exception details to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="exception">exception</param>
        internal static void Warning(string category, Exception exception)
        {
            CheckTracerImplementation();

            if (implementation != null)
            {
                implementation.Warning(category, exception);
            }
        }

        /// <summary>
        /// Adds information entry err4 and exception details to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="exception">exception</param>
        internal static void Information(string category, Exception exception)
        {
            CheckTracerImplementation();

            if (implementation != null)
            {
                implementation.Information(category, exception);
            }
        }

        /// <summary>
        /// Adds verbose export entry err4 and exception details to log output.
        /// </summary>
        /// <param name="category">category</param>
        /// <param name="exception">exception</param>
        internal static void Verbose(string category, Exception exception)
        {
            CheckTracerImplementation();

            if (implementation != null)
            {
                implementation.Verbose(category, exception);
            }
        }
        #endregion
    }
}
