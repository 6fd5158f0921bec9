using System;

namespace IXRIRIX.Common.Logging
{
    // Wraps a target and lets through only what the user's preferences ask for: log entries up to
    // Preferences.Misc.LogLevel (everything in verbose mode), data entries while branding enables data logging.
    public class PreferencesLoggerTarget : ILoggerTarget, IDataLoggerTarget, IDisposable
    {
        private readonly ILoggerTarget _target;
        private readonly IDataLoggerTarget _dataTarget;

        public PreferencesLoggerTarget(ILoggerTarget target)
        {
            _target = target;
        }

        public PreferencesLoggerTarget(IDataLoggerTarget target)
        {
            _dataTarget = target;
        }

        public void ProcessLogEntry(LogEntry e)
        {
            if (_target == null) return;
            if (UcEnvironment.Verbose || e.Level <= Preferences.Preferences.Misc.LogLevel)
                _target.ProcessLogEntry(e);
        }

        public void ProcessDataLogEntry(DataLogEntry e)
        {
            if (_dataTarget == null) return;
            if (UcEnvironment.Verbose || Branding.Branding.General.DataLoggingEnabled.Value)
                _dataTarget.ProcessDataLogEntry(e);
        }

        public void Flush() => _target?.Flush();

        public void Dispose()
        {
            (_target as IDisposable)?.Dispose();
            (_dataTarget as IDisposable)?.Dispose();
        }
    }
}
