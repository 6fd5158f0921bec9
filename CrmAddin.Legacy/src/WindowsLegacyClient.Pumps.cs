using System;
using System.Drawing;
using System.IO;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Utils;

namespace CrmAddin.Legacy
{
    public partial class WindowsLegacyClient
    {
        // Writes the legacy server's log entries (one serialized LegacyLogEntry per line) into this process's log.
        private void LegacyLogReader()
        {
            try
            {
                _logPipe.WaitForConnection();
                _rxLog = new StreamReader(_logPipe);
                string line;
                while ((line = _rxLog.ReadLine()) != null)
                {
                    if (SerializationUtils.DeserializeFully<object>(line) is LegacyLogEntry e)
                        Logger.Write(e.Message, (LogLevel)e.Level, e.MemberName, e.FilePath, e.LineNumber);
                }
            }
            catch (Exception ex)
            {
                Logger.Warning($"Legacy log pipe closed: {ex.Message}");
            }
        }

        // Answers the legacy server's branding requests ("Text:Name", "Integer:Name", "Color:Name", "Image:Name").
        private void LegacyBrandingPump()
        {
            try
            {
                _brandingPipe.WaitForConnection();
                _rxBranding = new StreamReader(_brandingPipe);
                _txBranding = new StreamWriter(_brandingPipe) { AutoFlush = true };
                string line;
                while ((line = _rxBranding.ReadLine()) != null)
                {
                    object value = null;
                    try
                    {
                        value = GetBrandingValue(SerializationUtils.DeserializeFully<object>(line) as string);
                    }
                    catch (Exception ex)
                    {
                        Logger.Warning($"Legacy branding request failed: {ex.Message}");
                    }

                    _txBranding.WriteLine(SerializationUtils.SerializeFully(value));
                }
            }
            catch (Exception ex)
            {
                Logger.Warning($"Legacy branding pipe closed: {ex.Message}");
            }
        }

        private static object GetBrandingValue(string request)
        {
            var parts = request?.Split(new[] { ':' }, 2);
            if (parts == null || parts.Length < 2 || !Branding.Current.TryGet(parts[1], out var value) || value == null)
                return null;

            switch (parts[0])
            {
                case "Text": return Convert.ToString(value);
                case "Integer": return Convert.ToInt32(value);
                case "Color": return ColorTranslator.FromHtml(Convert.ToString(value));
                case "Image": return value is byte[] bytes ? Image.FromStream(new MemoryStream(bytes)) : null;
                default: return null;
            }
        }
    }
}
