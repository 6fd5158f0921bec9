/*
 * File logger target whose entry filter depends on the global verbose flag and the branding's
 * general log level.
 */
using IXRIRIX.Common.IO;

namespace IXRIRIX.Common.Logging
{
    public class BrandingFileLoggerTarget : FileLoggerTarget
    {
        public BrandingFileLoggerTarget(FileName file)
            : base(file)
        {
        }

        protected override bool CheckEntry(LogEntry e)
        {
            // Verbose mode bypasses the level threshold, so every entry is written.
            if (UcEnvironment.Verbose)
                return true;

            // Otherwise an entry passes only when its level is no greater than the configured
            // threshold.
            return e.Level <= Branding.Branding.General.LogLevel.Value;
        }
    }
}
